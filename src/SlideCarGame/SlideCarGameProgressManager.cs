namespace SlideCarGame
{
    /// <summary>
    /// Progress of the Slide Car levels: 2 chapters of 2 stages of 8 games. The level of a game is
    /// line GameGlobalIndex + 1 of Puzzles/map_secret.
    /// </summary>
    public class SlideCarGameProgressManager : ProgressGameSelectionController
    {
        private static SlideCarGameProgressManager s_Instance;

        public static SlideCarGameProgressManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new SlideCarGameProgressManager();
                }
                return s_Instance;
            }
        }

        private SlideCarGameProgressManager()
            : base(UserCoinManager.GameTypeForCoin.SliderCar, 2, 2, 8)
        {
        }

        protected override void StartGame(int chapter, int stage, int game)
        {
            Singleton<SCGamingManager>.Instance.currentGameInfo = new GameSelectionInfo() { Chapter = chapter, Stage = stage, Game = game };
            WindowManagerV2.ShowView("SlideCarGamingView", (int)WindowLayerV2.Window, true);
        }
    }
}
