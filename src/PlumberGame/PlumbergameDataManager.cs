using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace PlumberGame
{
    /// <summary>
    /// Level data of the Plumber game. The PlumberDataMap asset "GameData/PlumberDataMap" holds one
    /// PlumberGameJsonConfig per line: line 0 is the guide's level (global index -1) and the level
    /// with global index g is line g + 1.
    /// </summary>
    public class PlumbergameDataManager : Singleton<PlumbergameDataManager>
    {
        // Board side in the gaming view, by cells per row.
        private Dictionary<int, float> m_GameAreaSizeDic = new Dictionary<int, float>
        {
            { 4, 816 },
            { 5, 1020 },
        };
        private string[] m_MapLines;

        public PlumbergameConfig PlumberCurrentleveldata;
        /// <summary>
        /// The start layout, one cell per board cell, row by row.
        /// </summary>
        public List<ItemCongfig> Itemdatas;
        /// <summary>
        /// The solution, laid out as Itemdatas.
        /// </summary>
        public List<ItemCongfig> successdatas;

        public float getGameAreaSize()
        {
            return m_GameAreaSizeDic[PlumberCurrentleveldata.widthNum];
        }

        public void LoadPlumberGameData(PlumberGamelevel level)
        {
            if (m_MapLines == null)
            {
                m_MapLines = Resources.Load<PlumberDataMap>("GameData/PlumberDataMap").PlumberMapData.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            int line = PlumberGameProgressManager.Instance.GameGlobalIndex(level.chapter, level.stage, level.level) + 1;
            PlumberGameJsonConfig json = JsonMapper.ToObject<PlumberGameJsonConfig>(m_MapLines[line]);
            PlumbergameConfig config = new PlumbergameConfig();
            config.data = json.data.ConvertAll(cell => new ItemCongfig(cell));
            config.successData = json.successData.ConvertAll(cell => new ItemCongfig(cell));
            config.widthNum = json.widthNum;
            config.heightNum = json.heightNum;
            PlumberCurrentleveldata = config;
            Itemdatas = config.data;
            successdatas = config.successData;
        }
    }
}
