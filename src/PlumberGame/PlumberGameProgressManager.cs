namespace PlumberGame
{
    /// <summary>
    /// Progress of the Plumber levels: 1 chapter of 2 stages of 8 games, one line of the
    /// PlumberDataMap asset per game.
    /// </summary>
    public class PlumberGameProgressManager : ProgressGameSelectionController
    {
        private static PlumberGameProgressManager s_Instance;

        public static PlumberGameProgressManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlumberGameProgressManager();
                }
                return s_Instance;
            }
        }

        private PlumberGameProgressManager()
            : base(UserCoinManager.GameTypeForCoin.Plumber, 1, 2, 8)
        {
        }

        protected override void StartGame(int chapter, int stage, int game)
        {
            PlumberGameManager.Instance.curlevel = new PlumberGamelevel(chapter, stage, game);
            WindowManagerV2.ShowView("PlumberGamingView", (int)WindowLayerV2.Window, true, true, true);
        }
    }
}
