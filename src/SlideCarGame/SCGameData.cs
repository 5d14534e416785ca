/*
 * Loads puzzle configurations from a text asset in which each line is one AES-encrypted JSON
 * record, and caches them by level. GetPuzzleModel serves a cached level, or reads a batch of up
 * to five lines starting at that level and caches every record it got.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

namespace SlideCarGame
{
    public class SCGameDataConfig
    {
        public List<int> data;
        public List<int> succPath;
        public int widthNum;
        public int heightNum;
    }

    public class SCGameDataManager : Singleton<SCGameDataManager>
    {
        private TextAsset puzzleAsset;
        private Dictionary<int, SCGameDataConfig> puzzleDataCache = new Dictionary<int, SCGameDataConfig>();
        
        public SCGameDataConfig GetPuzzleModel(int level)
        {
            if (puzzleDataCache.ContainsKey(level))
            {
                return puzzleDataCache[level];
            }
            else
            {
                // On a cache miss, up to five consecutive levels are read. Asking for level 3
                // caches levels 3 to 7, so the next four requests hit the cache.
                List<SCGameDataConfig> models = LoadGameData(level, kGameDataLoadBatch);
                if (models.Count == 0)
                {
                    // Null when the level lies past the last line of the asset.
                    return null;
                }

                for (int i = 0; i < models.Count; i++)
                {
                    SCGameDataConfig model = models[i];
                    puzzleDataCache[level + i] = model;
                }

                return models[0];
            }
        }

        const int kGameDataLoadBatch = 5;
        public List<SCGameDataConfig> LoadGameData(int level, int count)
        {
            if (puzzleAsset == null)
            {
                puzzleAsset = Resources.Load<TextAsset>("Puzzles/map_secret");
            }

            // Lines are numbered from 1, so level N is the Nth line. Reading stops at endLine or
            // at end of file, so fewer than count records may come back.
            int startLine = level;
            int endLine = level + count - 1;
            List<SCGameDataConfig> mapDatas = new List<SCGameDataConfig>();
            using (StreamReader sr = new StreamReader(new MemoryStream(puzzleAsset.bytes)))
            {
                string data = string.Empty;
                string line = string.Empty;
                string key = MonoSingleton<LMGKeyStore>.Instance.SlideCarKey;
                for (int i = 1; line != null && i <= endLine; i++)
                {
                    line = sr.ReadLine();
                    if (line != null && i >= startLine)
                    {
                        // Each line is decrypted with the key store's key, then mapped onto
                        // SCGameDataConfig by field name.
                        data = AESCrytography.AESDecrypt(line, key);
                        SCGameDataConfig cfg = JsonMapper.ToObject<SCGameDataConfig>(data);
                        mapDatas.Add(cfg);
                    }
                }
            }

            return mapDatas;
        }

    }
}
