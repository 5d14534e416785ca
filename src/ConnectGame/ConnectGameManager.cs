/*
 * Keeps the connect game's current level and the tutorial-done flag. loadLeveldata fills curlevel
 * with the lowest playable game that has not been played yet, and GetNextLevel asks the progress
 * manager for the one after a given level. The guide flag lives in PlayerPrefs under
 * "ConnectGuide": any non-empty value means the guide is done.
 */
using UnityEngine;

namespace ConnectGame
{
	public class ConnectGameManager: MonoSingleton<ConnectGameManager>
	{
        /// <summary>
        /// Used until loadLeveldata runs. Its fields are then changed in place, so code holding
        /// this object sees the new level.
        /// </summary>
        public ConnectGameLevel curlevel=new ConnectGameLevel(0,0,804);

        public void loadLeveldata()
        {
            var game = ConnectGameProgressManager.Instance.MinPlayableButNotPlayedGame();
            curlevel.chapter = game.Chapter;
            curlevel.stage = game.Stage;
            curlevel.level = game.Game;
        }

        public ConnectGameLevel GetNextLevel(ConnectGameLevel curlevel)
        {
            var next = ConnectGameProgressManager.Instance.NextGameInfo(curlevel.chapter, curlevel.stage, curlevel.level);
            return new ConnectGameLevel(next.Chapter, next.Stage, next.Game);
        }

        /// <summary>
        /// 完成游戏引导
        /// </summary>
        public void CompleteConnectGuide()
        {
            PlayerPrefs.SetString("ConnectGuide","Completed");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 判断Connect游戏是否应该显示引导动画
        /// </summary>
        /// <returns>如果字段为空，返回true，否则返回false</returns>
        public bool ShouldConnectShowGuide()
        {
            string connectguide = PlayerPrefs.GetString("ConnectGuide",string.Empty);
            return connectguide.Length==0;
        }
    }

}
