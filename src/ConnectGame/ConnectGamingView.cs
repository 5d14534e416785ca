/*
 * Drives the screen for one line-link puzzle level: it builds the board through a
 * ConnectGameBuilder, wires the home, back, restart, hint and remove-ads buttons, and switches
 * sounds when the screen opens, is uncovered or closes. Level loading runs through LoadGameView,
 * which EnterNextLevel and the restart handler both reuse before replaying the fade-in cover
 * animation. Hints are paid for in the order VIP, free, coins, then a video alert, with the level
 * described by one shared HintUsageModel. After a level change or restart the view may show a
 * privilege alert, a rate prompt, a remove-ads alert or a restart interstitial, driven by remote
 * config and a counter kept in PlayerPrefs. A three-segment progress bar and a countdown text
 * mirror the video-ad privilege state held by the privilege manager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SysaVo;
using UnityEngine;
using UnityEngine.UI;
using ConnectGame;
using SlideCarGame;
using GiftClient;
using GiftInterstitialAds;
using SlideCarGame.Scripts.Utili;

namespace ConnectGame
{
    public class ConnectGamingView: WindowViewController
    {
        [SerializeField]
        private Button    homeButton;
        [SerializeField]
        private Button    backButton;
        [SerializeField]
        private Image     GameBg;
        [SerializeField]
        private Image     Bgframe;
        [SerializeField]
        private Text      levelTxt;
        [SerializeField]
        private RectTransform   levelBg;
        [SerializeField]
        private Button  restartButton;
        [SerializeField]
        private Button  hintButton;
        [SerializeField]
        private Image            m_Cover;
        [SerializeField]
        private Text             m_HintContentText;
        [SerializeField]
        private GameObject       m_HintCoinIcon;
        [SerializeField]
        private GameObject       m_HintVIPIcon;
        
        /// <summary>
        /// Handle of the running hint lighting coroutine, kept so ShowHintLightingAnimation can
        /// stop the previous run before starting another.
        /// </summary>
        private Coroutine        m_HintLightingCoroutine;
        /// <summary>
        /// Created on first use by GetHintUsageModel and then reused; its level fields are
        /// rewritten on every call.
        /// </summary>
        private HintUsageModel   m_HintUsageModel;

        public Text tipstext;
        public RectTransform Gamearea;
        public GameObject Notouch;
        /// <summary>
        /// Replaced by a new builder on each LoadGameView; the restart handler destroys the old
        /// scene through it first.
        /// </summary>
        private ConnectGameBuilder SceneBuilder;

        /// <summary>
        /// Static, so the count is shared by all instances and persists across levels; it is
        /// incremented once per executed hint and never reset in this class.
        /// </summary>
        public static int HintsUsed = 0;

        /// <summary>
        /// Cleared by LoadGameView and set by SkipCarMove after it forces the pass action.
        /// </summary>
        public bool hadSkipCarMove;

        /// <summary>
        /// When set, Start skips LoadGameView, so no board is built unless LoadGameView or
        /// EnterNextLevel is called; it also switches the level text, log sources, hint level data
        /// and the restart level to the daily-puzzle source.
        /// </summary>
        public bool isDailyChallenge;

        // Action for DailyPuzzlePassed
        public System.Action DailyPuzzlePassed;

        /// <summary>
        /// Reset to false on each LoadGameView.
        /// </summary>
        public bool GameHadPass;

        private LetMeOutRateManager rateManager;

        private float mInterstitialsStartTime;

        /// <summary>
        /// Passed unchanged to the ad-campaign support event logged on every restart.
        /// </summary>
        private List<int> mAdCampaignClickResetTimeConfig = new List<int>()
        {
            5,10,15
        };

        [SerializeField]
        private Button  mVideoRemoveAdsButton;
        [SerializeField]
        private GameObject mProgressBar;
        [SerializeField]
        private Image mFirstProgressBar;
        [SerializeField]
        private Image mMiddleProgressBar;
        [SerializeField]
        private Image mEndProgressBar;
        /// <summary>
        /// Hex strings converted with HexToColor whenever the bars are painted: empty segments,
        /// filled segments, and the brief highlight used by the light-up and flash animations.
        /// </summary>
        private string ProgressBarEmptyColor = "#b1d4e0";
        private string ProgressBarFillColor = "#ffaf00";
        private string ProgressBarLightUpColor = "#ffe320";
        [SerializeField]
        private Text mCountDownText;

        /// <summary>
        /// Game identifier passed to alerts and event logs; the restart paths pass the same literal
        /// directly.
        /// </summary>
        private string gameName = "line_link";

        /// <summary>
        /// On close, the level-start sound stops and background music is brought back.
        /// </summary>
        public override void ViewWillClose() {
            Singleton<SysaVoSoundPlayer>.Instance.StopGameStart();
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }

        public override void ViewDidDisappear(WindowViewInfo topView) {
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }

        /// <summary>
        /// Runs when a window above this one closes: BGM stops again, and the hint button and
        /// privilege widgets are refreshed because the closed window may have changed hints, coins,
        /// VIP or ad privilege.
        /// </summary>
        public override void ViewIsUncovered(WindowViewInfo closedView) {
            // dont block gamingview interaction
            GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
            Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
            UpdateHintBtn();
            CheckVideoRemoveAdsPrivilege();
        }

        void Awake() {
            // Places the coin display in this view under the key connect_game_page before Start
            // runs.
            CoinIconView.PlaceCoinIconInView(transform, "connect_game_page", null);
        }

        void Start()
        {
            if (!isDailyChallenge) {
                LoadGameView (MonoSingleton<ConnectGameManager>.Instance.curlevel);
            }
            GamingViewAppearAnimation();

            // Listeners are added once here; LoadGameView does not add them, so reloading a level
            // does not duplicate them.
            homeButton.onClick.AddListener(onHomeClicked);
            backButton.onClick.AddListener(onBackClicked);
            restartButton.onClick.AddListener(onRestartClicked);
            hintButton.onClick.AddListener(onHintClicked);
            mVideoRemoveAdsButton.onClick.AddListener(OnVideoRemoveAdsButtonClick);
            StartCoroutine(StopBGM());
        }

        /// <summary>
        /// Waits 0.1 s, stops BGM, then waits 0.5 s only if BGM could play (otherwise no wait)
        /// before playing the level-start sound.
        /// </summary>
        private IEnumerator StopBGM() {
            yield return new WaitForSeconds(0.1f);
            Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
            float delay = Singleton<SysaVoSoundPlayer>.Instance.CanPlayBGM ? 0.5f : 0f;
            yield return new WaitForSeconds(delay);
            Singleton<SysaVoSoundPlayer>.Instance.PlayGameStart();
        }

        public void LoadGameView (ConnectGameLevel curlevel)
        {
            tipstext.enabled = false;

            // Level data must be loaded before getGameAreaSize, which is then used for both sides
            // of the square play area.
            Singleton<ConnectGameDataManager>.Instance.LoadGameData (curlevel);
            float gameAreaSize = Singleton<ConnectGameDataManager>.Instance.getGameAreaSize();
            Gamearea.sizeDelta = new Vector2 (gameAreaSize, gameAreaSize);

            // 根据不同地图块数设置背景尺寸
            if (gameAreaSize == 816) {
                // Only an area of exactly 816 gets the 926 background; every other size gets 1130.
                GameBg.GetComponent<RectTransform>().sizeDelta = Vector2.one * 926;    
            } else {
                GameBg.GetComponent<RectTransform>().sizeDelta = Vector2.one * 1130;    
            }

            // Each load makes a fresh builder and gives it this view before BuilderGame runs.
            SceneBuilder = new ConnectGameBuilder();
            SceneBuilder.gamingView = this;
            SceneBuilder.BuilderGame();

            // Touch is re-enabled and the pass flags cleared for the new level, then the hint
            // button and restart button are refreshed.
            Notouch.SetActive (false);
            hadSkipCarMove = false;
            GameHadPass = false;
            UpdateHintBtn();
            ShowHintLightingAnimation();
            restartButton.interactable = true;
            
            
            int globalLevel = ConnectGameProgressManager.Instance.GameGlobalIndex(curlevel.chapter, curlevel.stage, curlevel.level);
            // The global index is shown plus one, so index 0 reads "Lv. 1"; daily puzzles
            // overwrite it with the daily progress plus one, e.g. progress 2 gives "Daily Puzzle
            // 3-3".
            levelTxt.text = "Lv. " + (globalLevel+1);
            if (isDailyChallenge) {
                levelTxt.text = "Daily Puzzle 3-" + (Singleton<DailyChallengesManager>.Instance.LineLinkProgress + 1);
            }
        }

        /// <summary>
        /// Loads the next level, replays the start sound and fade-in, then picks at most one
        /// follow-up popup.
        /// </summary>
        public void EnterNextLevel (ConnectGameLevel nextlevel)
        {
            LoadGameView (nextlevel);
            StartCoroutine(StopBGM());
            GamingViewAppearAnimation();
            // True when the next level's state is anything other than future_play; only then, or
            // in a daily challenge, does the popup chain below run, otherwise the free-trial-end
            // alert is shown instead.
            bool needShowFinishFreeTrialAlert = ConnectGameProgressManager.Instance.GameState(nextlevel.chapter, nextlevel.stage, nextlevel.level) != GameCompleteState.future_play;
            if (needShowFinishFreeTrialAlert || isDailyChallenge){
                // Priority: the privilege alert via CheckVideoRemoveAdsPrivilege first, then the
                // rate prompt (never in daily challenges), else the remove-ads alert after a
                // delay.
                if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldPopPrivilegeAlert()) {
                    CheckVideoRemoveAdsPrivilege();
                } else if (Singleton<LetMeOutRateManager>.Instance.CanShowLikeAlert() && !isDailyChallenge) {
                // Marks the rate prompt as shown before opening it, then logs with the next
                // level's global index.
                Singleton<LetMeOutRateManager>.Instance.DidShowLikeAlert();
                    GameObject likeus = WindowManagerV2.ShowView("SysaVoLikeUsAlert", (int)WindowLayerV2.Window);
                    int levelIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(nextlevel.chapter, nextlevel.stage, nextlevel.level);
                    CarPuzzlesBehaviorEventsHelper.LogShowratepage(gameName, levelIndex);
                    Singleton<EventLogger>.Instance.LogEvent("show_rate_page", string.Empty, string.Empty);
                    likeus.SetActive(true);
                } else {
                    StartCoroutine(ShowRemoveAdsDelay());
                }
            } else {
                SysaVoFinishTrialAlert.ShowFreeTrialEndAlert(nextlevel.chapter, nextlevel.stage, ConnectGameProgressManager.Instance);
            }
        }

        /// <summary>
        /// VIP users never see it; otherwise the continuous-ad counter is reset before the alert
        /// opens, and the current level's global index is logged.
        /// </summary>
        private void ShowRemoveAdsAlertIfNeed() {
            if (MonoSingleton<PurchaseManager>.Instance.Is_Vip) {
                return;
            }
            if (AfterFinishGameAdControl.CanShowRemoveAdAlert()) {
                AfterFinishGameAdControl.ResetContinuousAdShowAfterLevelPass();
                SysaVoRemoveAdsAlert alert = WindowManagerV2.ShowView("SysaVoRemoveAdsAlert", (int)WindowLayerV2.Window).GetComponent<SysaVoRemoveAdsAlert>();
                alert.game = gameName;
                ConnectGameLevel curLevel = MonoSingleton<ConnectGameManager>.Instance.curlevel;
                int levelIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);
                CarPuzzlesBehaviorEventsHelper.LogShowNoAdsAlert(gameName, levelIndex);
            }
        }

        /// <summary>
        /// Half-second delay before the remove-ads check.
        /// </summary>
        private IEnumerator ShowRemoveAdsDelay() {
            yield return new WaitForSeconds(.5f);
            ShowRemoveAdsAlertIfNeed ();
        }

        /// <summary>
        /// Calls the builder's pass action with 0 and records that the move was skipped.
        /// </summary>
        public void SkipCarMove()
        {
            SceneBuilder.GamePassAction(0);
            hadSkipCarMove=true;
        }

        void onHomeClicked()
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            // Closes back to the home view; the log source is main_game or daily_puzzle.
            WindowManagerV2.CloseToView("SliderCarHomeView",(int)WindowLayerV2.Window);
            string from = "main_game";
            if (isDailyChallenge) {
                from = "daily_puzzle";
            }
            CarPuzzlesBehaviorEventsHelper.LogBackToHome("click_game_page_home_button", gameName, from);
        }

        void onBackClicked()
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            // After closing, a game selection view is opened for the current chapter and stage
            // only outside daily challenges and only when none is already in the window stack
            // (index below zero).
            if (!isDailyChallenge && WindowManagerV2.GetViewIndex("SlideCarSelectGameView", (int)WindowLayerV2.Window) < 0) {
                var gameSelectionView = WindowManagerV2.ShowView("SlideCarSelectGameView", (int)WindowLayerV2.Window, true);
                LetMeOutGameSelectionView selection = gameSelectionView.GetComponent<LetMeOutGameSelectionView>();
                selection.GameSelection = ConnectGameProgressManager.Instance;
                selection.from = "click_return_in_game_page";
                selection.FillGames(MonoSingleton<ConnectGameManager>.Instance.curlevel.chapter, MonoSingleton<ConnectGameManager>.Instance.curlevel.stage);
            }
        }
        
        /// <summary>
        /// Payment order: VIP hint, then free hint, then coins; each records use for the current
        /// level before running the hint. With none available the hint alert is shown, and the hint
        /// runs only if its callback later reports success.
        /// </summary>
        private void onHintClicked () {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            //  use vip hint
            if (Singleton<HintDataManager>.Instance.CanUseVipHint()) {
                Singleton<HintDataManager>.Instance.UseVipHint(GetHintUsageModel());
                ExcuteHintAction();
                
            } else if (Singleton<HintDataManager>.Instance.CanUseFreeHint()) {
                Singleton<HintDataManager>.Instance.UseFreeHint(GetHintUsageModel());
                ExcuteHintAction();
                
            } else if (Singleton<HintDataManager>.Instance.CanUseHintByCoins(GetHintUsageModel())) {
                Singleton<HintDataManager>.Instance.UseHintByCoins(GetHintUsageModel());
                ExcuteHintAction();
                
            } else {
                mShowHintAlert("click_hint_button");
            }

            // Refreshes the count or price on the button; on the alert path it runs before the
            // alert resolves.
            UpdateHintBtn();
        }

        /// <summary>
        /// Asks the builder to show a hint and bumps the static counter.
        /// </summary>
        private void ExcuteHintAction () {
            SceneBuilder.GameHint();
            HintsUsed++;
        }
        
        private void mShowHintAlert(string scenario) {
            GameObject alertObj = WindowManagerV2.ShowView("SysaVoHintView", (int)WindowLayerV2.Window);
            SysaVoHintView alert = alertObj.GetComponent<SysaVoHintView>();
            alert.scenario = scenario;
            alert.game = gameName;
            alert.WatchvideoLogGameinfo = gameName;
            // Daily puzzles prefix the video log info with "daily_", giving "daily_line_link".
            if (isDailyChallenge) {
                alert.WatchvideoLogGameinfo = "daily_" + gameName;
            }
            HintUsageModel gameInfo = GetHintUsageModel();
            int levelIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(gameInfo.Chapter,gameInfo.Stage,gameInfo.Level);
            CarPuzzlesBehaviorEventsHelper.LogShowUseHintAlert(gameName, levelIndex, scenario);
            // The callback closes the top window first; on success the hint runs and then the
            // video use is recorded.
            alert.HintAlertResult = (result) => {
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                if (result) {
                    ExcuteHintAction();
                    Singleton<HintDataManager>.Instance.UseHintByVideo(GetHintUsageModel());
                }
            };
        }

        private UserCoinManager.GameplayTypeForCoin GetGameplayType() {
            return isDailyChallenge ? UserCoinManager.GameplayTypeForCoin.DailyPuzzle : UserCoinManager.GameplayTypeForCoin.MainGame;
        }

        public void DisableReStartBtn () {
            restartButton.interactable = false;
        }
        
        /// <summary>
        /// Returns the same cached instance each time, so a caller keeping it sees later rewrites.
        /// Level fields come from the daily config's chapter, stage and game in daily challenges,
        /// else from the manager's current level.
        /// </summary>
        internal HintUsageModel GetHintUsageModel() {
            if (m_HintUsageModel == null) {
                m_HintUsageModel = new HintUsageModel();
                m_HintUsageModel.Game = UserCoinManager.GameTypeForCoin.LineLink;
            }
            m_HintUsageModel.Chapter = isDailyChallenge ? Singleton<DailyChallengesManager>.Instance.CurLineLink.chapter : MonoSingleton<ConnectGameManager>.Instance.curlevel.chapter;
            m_HintUsageModel.Stage = isDailyChallenge ? Singleton<DailyChallengesManager>.Instance.CurLineLink.stage : MonoSingleton<ConnectGameManager>.Instance.curlevel.stage;
            m_HintUsageModel.Level = isDailyChallenge ? Singleton<DailyChallengesManager>.Instance.CurLineLink.game : MonoSingleton<ConnectGameManager>.Instance.curlevel.level;
            m_HintUsageModel.GameplayType = GetGameplayType();
            return m_HintUsageModel;
        }

        /// <summary>
        /// The VIP icon tracks VIP state and the coin icon stays hidden unless the coin price is
        /// shown. VIP shows "MAX", a free hint shows its count such as "x 3", otherwise the coin
        /// price for the current level.
        /// </summary>
        private void UpdateHintBtn() {
            m_HintVIPIcon.SetActive(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
            m_HintCoinIcon.SetActive(false);
            if (MonoSingleton<PurchaseManager>.Instance.Is_Vip) {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = "MAX";
            } else if (Singleton<HintDataManager>.Instance.CanUseFreeHint()) {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = "x " + Singleton<HintDataManager>.Instance.CurrentFreeHintCount();
            } else {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = Singleton<HintDataManager>.Instance.HintPriceForCoins(GetHintUsageModel()).ToString();
                m_HintCoinIcon.SetActive(true);
            }
        }

        void onRestartClicked()
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            ConnectGameLevel curlevel = MonoSingleton<ConnectGameManager>.Instance.curlevel;
            // Daily challenges rebuild the level from the daily config instead of the manager's
            // current level.
            if (isDailyChallenge)
            {
                LineLinklevelconfig dailyLevelConfig = Singleton<DailyChallengesManager>.Instance.CurLineLink;
                curlevel = new ConnectGameLevel(dailyLevelConfig.chapter, dailyLevelConfig.stage, dailyLevelConfig.game);
            }

            // The old scene is destroyed before LoadGameView replaces SceneBuilder, after which
            // this reference to it is gone.
            SceneBuilder.DestroyScene();
            LoadGameView(curlevel);

            // The interstitial check runs after the level is reloaded and before the reset events
            // are logged.
            mShowInterstitialAfterClickRestart();

            int levelIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(curlevel.chapter, curlevel.stage, curlevel.level);
            CarPuzzlesBehaviorEventsHelper.LogClickReset("line_link",levelIndex);
            Singleton<EventLogger>.Instance.LogAdCampaignSupportEvent("click_reset", mAdCampaignClickResetTimeConfig);
            Singleton<EventLogger>.Instance.LogEvent("game_replacement", "times", "line_link");
            GamingViewAppearAnimation();
        }

        /// <summary>
        /// Shows a restart interstitial when the remote switcher exists and is enabled, an
        /// interstitial is ready, and the level's global index reaches game_level_limit; any failed
        /// check returns without touching the counter.
        /// </summary>
        private void mShowInterstitialAfterClickRestart() {
            if (Singleton<GiftConfigCache>.Instance.RemoteConfig.switchers_config.click_replacement == null) {
                return;
            }
            if (!GiftInterstitialHelper.Instance.IsInterstitialReady("global")) {
                return;
            }
            ConnectGameLevel curlevel = MonoSingleton<ConnectGameManager>.Instance.curlevel;
            int levelIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(curlevel.chapter, curlevel.stage, curlevel.level);
            LetMeOutRestartInterstitialSwitcher switcher = Singleton<GiftConfigCache>.Instance.RemoteConfig.switchers_config.click_replacement;
            if (!switcher.enable || levelIndex < switcher.game_level_limit) {
                return;
            }
            // display_order is a comma list; the saved counter picks an entry, and any non-empty
            // entry means an ad should show.
            string displayOrder = switcher.display_order;
            if (string.IsNullOrEmpty(displayOrder)) {
                return;
            }
            string KeyForRestartInterstitialAdsInterval = "line_link_ShowInterstitialAfterClickRestartKey";
            int restartCount = PlayerPrefs.GetInt(KeyForRestartInterstitialAdsInterval, 0);
            string[] splitedArray = displayOrder.Split(new string[] { "," }, System.StringSplitOptions.None);
            // The counter wraps to 0 past the list end. Example: "1,," splits into "1", "", "", so
            // counts 0, 1, 2 give show, skip, skip, and the fourth restart wraps to 0 and shows
            // again.
            if (restartCount >= splitedArray.Length) {
                restartCount = 0;
            }
            string adDisplayOrderNum = splitedArray[restartCount];
            if (!string.IsNullOrEmpty(adDisplayOrderNum)) {
                // Inside an ad-free privilege period nothing is shown, but the decision is still
                // logged and the counter still advances.
                if (!Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds()) {
                    GiftInterstitialHelper.Instance.SetInterstitialDidClickHandler(InterstitialDidClickHandler);
                    GiftInterstitialHelper.Instance.SetInterstitialDidImpressionHandler(InterstitialDidImpressionHandler);
                    GiftInterstitialHelper.Instance.SetInterstitialDidDismissHandler(InterstitialDidDismissHandler);
                    GiftInterstitialHelper.Instance.ShowInterstitial("line_link_click_replacement", "global");
                    // Start time read by the dismiss handler to compute viewing time.
                    mInterstitialsStartTime = Time.realtimeSinceStartup;
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(true, "interstitial", GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
                } else {
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(false, "interstitial", GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
                }
            }

            // Advanced on every call that reaches here, whether or not an ad was shown, and saved
            // at once.
            restartCount = restartCount + 1;
            PlayerPrefs.SetInt(KeyForRestartInterstitialAdsInterval, restartCount);
            PlayerPrefs.Save();
        }

        void InterstitialDidClickHandler(string platform, string placementKey, string placementId) {
            Singleton<EventLogger>.Instance.LogDidClickInterstitial("line_link_replacement", placementKey, placementId, platform);
        }

        void InterstitialDidImpressionHandler(string platform, string placementKey, string placementId) {
            // Impressions are marked with the privilege manager as well as being logged.
            Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
            CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("game_reset", platform, placementId);
            Singleton<EventLogger>.Instance.LogInterstitialDidImpression("line_link_replacement", placementKey, placementId, platform);
        }

        void InterstitialDidDismissHandler(string platform, string placementKey, string placementId) {
            // Elapsed seconds since ShowInterstitial, truncated to an int.
            CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(placementId, platform, (int)(Time.realtimeSinceStartup - mInterstitialsStartTime));
        }

        /// <summary>
        /// Fades the cover out and refreshes the privilege widgets, which may pop the privilege
        /// alert.
        /// </summary>
        public void GamingViewAppearAnimation(){
            StartCoroutine(ShowAppearAnimation());
            CheckVideoRemoveAdsPrivilege();
        }
        
        /// <summary>
        /// The cover is made opaque, after one frame moved to the top of its siblings so it hides
        /// the board, then faded to transparent over 0.25 s with DOTween.
        /// </summary>
        private IEnumerator ShowAppearAnimation(){
            m_Cover.color = new Color(m_Cover.color.r, m_Cover.color.g, m_Cover.color.b, 1f);
            yield return null;
            m_Cover.transform.SetAsLastSibling();
            m_Cover.DOFade(0,0.25f);
        }
        
        private void ShowHintLightingAnimation() {
            // Stops the earlier run so only one lighting coroutine is active.
            if (m_HintLightingCoroutine != null) {
                StopCoroutine(m_HintLightingCoroutine);
            }
            m_HintLightingCoroutine = StartCoroutine(_ShowHintLightingAnimation());
        }
        
        private IEnumerator _ShowHintLightingAnimation () {
            yield return null;
        }

        /// <summary>
        /// Hides the remove-ads button when the float window should not show. During an active
        /// ad-free period the bar is swapped for a countdown; otherwise segments fill by the
        /// current video impression count.
        /// </summary>
        public void CheckVideoRemoveAdsPrivilege () {
            if (!Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldShowFloatPrivilegeWindow()) {
                mVideoRemoveAdsButton.gameObject.SetActive(false);
            } else {
                mVideoRemoveAdsButton.gameObject.SetActive(true);
                if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds()) {
                    mProgressBar.gameObject.SetActive(false);
                    mCountDownText.gameObject.SetActive(true);
                    long leftSeconds = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetAdPrivilegeLeftTimeSeconds();
                    System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(leftSeconds);
                    // Only the minutes and seconds parts are shown, so 125 seconds reads "02:05".
                    mCountDownText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
                    mCountDownText.GetComponent<CountDownUtil>().StartCountDown(leftSeconds);
                    // Removing before adding keeps one subscription even though this runs on every
                    // appear, uncover and level change.
                    mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                    mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
                } else {
                    mProgressBar.gameObject.SetActive(true);
                    mCountDownText.gameObject.SetActive(false);
                    // All three segments start filled and are then emptied from the end: count 0
                    // empties all, 1 leaves the first, 2 leaves two, 3 or more leaves all three
                    // filled.
                    mFirstProgressBar.color = ProgressBarFillColor.HexToColor();
                    mMiddleProgressBar.color = ProgressBarFillColor.HexToColor();
                    mEndProgressBar.color = ProgressBarFillColor.HexToColor();
                    int currentVideoAdsImpressionCount = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetCurrentVideoAdsImpressionCount();
                    
                    if (currentVideoAdsImpressionCount < 1) {
                        mFirstProgressBar.color = ProgressBarEmptyColor.HexToColor();
                        mMiddleProgressBar.color = ProgressBarEmptyColor.HexToColor();
                        mEndProgressBar.color = ProgressBarEmptyColor.HexToColor();
                    } else if (currentVideoAdsImpressionCount < 2) {
                        mMiddleProgressBar.color = ProgressBarEmptyColor.HexToColor();
                        mEndProgressBar.color = ProgressBarEmptyColor.HexToColor();
                    } else if (currentVideoAdsImpressionCount < 3) {
                        mEndProgressBar.color = ProgressBarEmptyColor.HexToColor();
                    }
                }
            }

            // Independent of the branch above, the privilege progress alert opens whenever the
            // manager says it should pop.
            if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldPopPrivilegeAlert()) {
                LetMeOutAdsPrivilegeProgressAlert alert = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window).GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
                alert.game = gameName;
            }
        }

        /// <summary>
        /// Flashes the segment matching the new video impression count.
        /// </summary>
        public void LightUpVideoTaskProgressBar(int videoImpressionCount) {
            StartCoroutine(LightUpProgressBarAnimation(videoImpressionCount));
        }

        /// <summary>
        /// Flashes all segments, then after 0.6 s, once the 0.4 s flash has finished, marks the
        /// privilege as qualified for this game and starts the countdown from the remaining time
        /// read after that mark.
        /// </summary>
        public void PlayCountdownBeginningAnimation() {
            StartCoroutine(FlashAllProgressBarAnimation());
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(()=>{
                Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkAdPrivilegeQualified(gameName);
                long leftSeconds = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetAdPrivilegeLeftTimeSeconds();
                System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(leftSeconds);
                mCountDownText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
                mCountDownText.GetComponent<CountDownUtil>().StartCountDown(leftSeconds);
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
            }, 0.6f);
            
        }

        /// <summary>
        /// Count 1 also fades the remove-ads button in from transparent over 0.1 s; 2 and 3 pick
        /// the middle and end segments, and any other value flashes the first. The segment goes to
        /// the highlight color over 0.2 s and back to the fill color after 0.4 s.
        /// </summary>
        private IEnumerator LightUpProgressBarAnimation (int videoImpressionCount) {
            Image targetImage = mFirstProgressBar;
            if (videoImpressionCount == 1) {
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0);
                mVideoRemoveAdsButton.gameObject.SetActive(true);
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
                targetImage = mFirstProgressBar;
            } else if (videoImpressionCount == 2) {
                targetImage = mMiddleProgressBar;
            } else if (videoImpressionCount == 3) {
                targetImage = mEndProgressBar;
            }

            targetImage.DOColor(ProgressBarLightUpColor.HexToColor(), 0.2F);
            yield return new WaitForSeconds(.4f);
            targetImage.DOColor(ProgressBarFillColor.HexToColor(), 0.2F);
        }

        /// <summary>
        /// All segments highlight for 0.2 s, the countdown text is shown at zero alpha while the
        /// segments fade out over 0.2 s, then the text fades in over 0.2 s.
        /// </summary>
        private IEnumerator FlashAllProgressBarAnimation () {
            mFirstProgressBar.DOColor(ProgressBarLightUpColor.HexToColor(), 0.2F);
            mMiddleProgressBar.DOColor(ProgressBarLightUpColor.HexToColor(), 0.2F);
            mEndProgressBar.DOColor(ProgressBarLightUpColor.HexToColor(), 0.2F);
            yield return new WaitForSeconds(0.2f);
            mCountDownText.gameObject.SetActive(true);
            mCountDownText.DOFade(0, 0);
            mFirstProgressBar.DOFade(0, 0.2F);
            mMiddleProgressBar.DOFade(0, 0.2F);
            mEndProgressBar.DOFade(0, 0.2F);
            yield return new WaitForSeconds(0.2f);
            mCountDownText.DOFade(1, 0.2F);
        }

        /// <summary>
        /// Ignored during an active ad-free period; otherwise opens the privilege progress alert.
        /// </summary>
        private void OnVideoRemoveAdsButtonClick() {
            if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds()) {
                return;
            }
            
            LetMeOutAdsPrivilegeProgressAlert alert = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window).GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
            alert.game = gameName;
        }

        /// <summary>
        /// Receives remaining seconds from CountDownUtil. While ad-free, negatives clamp to 0 and
        /// the text updates; at 0 the button fades and the handler unsubscribes after 0.1 s. If the
        /// privilege has already ended, the fade and unsubscribe happen at once.
        /// </summary>
        private void OnCountDown(long seconds) {
            if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds()) {
                seconds = System.Math.Max(0, seconds);
                System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(seconds);
                mCountDownText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
                if (seconds <= 0) {
                    MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(()=>{
                        mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                        mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                    }, 0.1f);
                    
                }
            } else {
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
            }
        }
    }
}
