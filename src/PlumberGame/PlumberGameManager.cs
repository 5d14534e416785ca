using UnityEngine;

namespace PlumberGame
{
    public class PlumberGameManager : Singleton<PlumberGameManager>
    {
        private PlumberGamelevel m_CurLevel;

        /// <summary>
        /// The level the gaming view plays; until one is set, the first playable level not yet
        /// passed.
        /// </summary>
        public PlumberGamelevel curlevel
        {
            get
            {
                // Looked up on first read only; later progress does not change it, but setting
                // null makes the next read look again.
                if (m_CurLevel == null)
                {
                    var game = PlumberGameProgressManager.Instance.MinPlayableButNotPlayedGame();
                    m_CurLevel = new PlumberGamelevel(game.Chapter, game.Stage, game.Game);
                }
                return m_CurLevel;
            }
            set
            {
                m_CurLevel = value;
            }
        }

        public PlumberGamelevel GetNextLevel(PlumberGamelevel curlevel)
        {
            // Only computes the next level; curlevel is not moved.
            var next = PlumberGameProgressManager.Instance.NextGameInfo(curlevel.chapter, curlevel.stage, curlevel.level);
            return new PlumberGamelevel(next.Chapter, next.Stage, next.Game);
        }

        public void CompletePlumberGuide()
        {
            // The guide counts as done by this exact string.
            PlayerPrefs.SetString("PlumberGuide", "Completed");
            PlayerPrefs.Save();
        }
    }
}
