/*
 * Loads connect-puzzle level data from a text resource that holds one JSON object per line, and
 * keeps a color palette and play-area sizes for the board. LoadGameData turns a
 * chapter/stage/level triple into a 1-based line number through the progress manager, and readData
 * reads down to that line and deserializes it with LitJson. Each parsed model is cached under the
 * triple's string key and becomes the current DataModel, which getGameAreaSize reads.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.IO;

namespace ConnectGame
{
    /// <summary>
    /// Identifies one level by three integers, and its string form serves as the cache key in
    /// ConnectGameDataManager.
    /// </summary>
    public class ConnectGameLevel
    {
        // current game's chapter、stage、level
        public int chapter;
        public int stage;
        public int level;
        public ConnectGameLevel(int chapter,int stage,int level){
            this.chapter = chapter;
            this.stage = stage;
            this.level = level;
        }
        public override string ToString ()
        {
            // For example, chapter 1, stage 2 and level 3 give "1_2_3"; the separators keep
            // triples such as 1,23,4 and 12,3,4 apart.
            return chapter +"_" + stage +"_"+ level;
        }
    }

    // 游戏管理类
    public class ConnectGameDataManager : Singleton<ConnectGameDataManager>
    {
        // 点的7种颜色
        public List<Color> BlockColorlist = new List<Color>{
                new Color(130.0f/255.0f, 194.0f/255.0f, 45.0f/255.0f),   //green
                new Color(224.0f/255.0f, 81.0f/255.0f, 192.0f/255.0f),   //purple
                new Color(162.0f/255.0f, 67.0f/255.0f, 225.0f/255.0f),   //violet
                new Color(241.0f/255.0f, 197.0f/255.0f, 24.0f/255.0f),   //yellow
                new Color(54.0f/255.0f, 149.0f/255.0f, 254.0f/255.0f),    //blue
                new Color(243.0f/255.0f, 122.0f/255.0f, 34.0f/255.0f),    //orange
                new Color(230.0f/255.0f, 46.0f/255.0f, 46.0f/255.0f),    //red
                };
        //点所在的方块的底部颜色
        public List<Color> BlockBottomColorlist = new List<Color>{
                    new Color(120.0f/255.0f, 194.0f/255.0f, 19.0f/255.0f, 0.5f),    //green
                    new Color(224.0f/255.0f, 58.0f/255.0f, 187.0f/255.0f, 0.5f),   //purple
                    new Color(153.0f/255.0f, 45.0f/255.0f, 225.0f/255.0f, 0.5f),   //violet
                    new Color(241.0f/255.0f, 192.0f/255.0f, 0.0f/255.0f, 0.5f),   //yellow
                    new Color(25.0f/255.0f, 134.0f/255.0f, 254.0f/255.0f, 0.5f),    //blue
                    new Color(240.0f/255.0f, 108.0f/255.0f, 12.0f/255.0f, 0.5f),    //orange
                    new Color(224.0f/255.0f, 27.0f/255.0f, 27.0f/255.0f, 0.5f),    //red
                };
        /// <summary>
        /// The current level model, replaced on each LoadGameData call and read by getGameAreaSize.
        /// </summary>
        public ConnectGameDataModel DataModel = new ConnectGameDataModel();
        /// <summary>
        /// Cached models are shared with DataModel, so changes made to the current model stay in
        /// the cache and are seen the next time that level loads.
        /// </summary>
        private Dictionary<string,ConnectGameDataModel> DataModelDic = new Dictionary<string,ConnectGameDataModel>();
        private TextAsset puzzleAsset;
        //不同关卡类型的游戏区域大小
        public Dictionary<int, int> GameAreaSizeDic = new Dictionary<int, int>{
                {4,816},
                {5,1020},
                {6,1020},
                {7,1020},
            };
        public int getGameAreaSize(){
            // Only widthNum values 4 to 7 are keys, so any other width throws
            // KeyNotFoundException; for example, width 4 gives 816 and width 6 gives 1020.
            return GameAreaSizeDic[DataModel.widthNum];
        }
        /// <summary>
        /// 生成Level数据
        /// </summary>
        /// <param name="leveldata">关卡</param>
        public void LoadGameData(ConnectGameLevel leveldata)
        {
            if (DataModelDic.ContainsKey(leveldata.ToString()))
            {
                DataModel = DataModelDic[leveldata.ToString()];
            }
            else
            {
                // readData counts lines from 1, so the global index is shifted by one before the
                // lookup.
                int level = ConnectGameProgressManager.Instance.GameGlobalIndex(leveldata.chapter, leveldata.stage, leveldata.level) + 1;
                DataModel = readData(level);
                DataModelDic.Add(leveldata.ToString(), DataModel);
            }
        }

        /// <summary>
        /// 生成Level数据
        /// </summary>
        /// <param name="level">关卡ID</param>
        private ConnectGameDataModel readData(int level)
        {
            // The resource is loaded on first use and then kept for later reads.
            if (puzzleAsset == null)
            {
                puzzleAsset = Resources.Load<TextAsset>("GameData/Connect_puzzle");
            }
            ConnectGameDataModel model = new ConnectGameDataModel();
            using (StreamReader sr = new StreamReader(new MemoryStream(puzzleAsset.bytes)))
            {
                string jsonString = string.Empty;
                int index = 1;
                while (jsonString != null)
                {
                    jsonString = sr.ReadLine();
                    if (jsonString != null)
                    {
                        if (index >= level)
                        {
                            // Each line must be a complete JSON object whose fields match
                            // ConnectGameDataModel.
                            model = JsonMapper.ToObject<ConnectGameDataModel>(jsonString);
                            break;
                        }
                    }
                    index++;
                }
            }
            return model;
        }
    }
}
