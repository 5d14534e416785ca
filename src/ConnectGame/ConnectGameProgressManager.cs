namespace ConnectGame
{
    /// <summary>
    /// Progress of the Connect (line link) levels: 1 chapter of 2 stages of 8 games, one line of
    /// GameData/Connect_puzzle per game.
    /// </summary>
    public class ConnectGameProgressManager : ProgressGameSelectionController
    {
        private static ConnectGameProgressManager s_Instance;

        public static ConnectGameProgressManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new ConnectGameProgressManager();
                }
                return s_Instance;
            }
        }

        private ConnectGameProgressManager()
            : base(UserCoinManager.GameTypeForCoin.LineLink, 1, 2, 8)
        {
        }

        protected override void StartGame(int chapter, int stage, int game)
        {
            MonoSingleton<ConnectGameManager>.Instance.curlevel = new ConnectGameLevel(chapter, stage, game);
            WindowManagerV2.ShowView("ConnectGamingView", (int)WindowLayerV2.Window);
        }
    }
}
