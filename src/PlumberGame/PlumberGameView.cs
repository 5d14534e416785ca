/*
 * Runs the plumber pipe puzzle screen. It loads a level's data and sizes a square play area from
 * it, then has a PlumberGameSceneBuilder build the board. The same builder is used later for
 * hints, restarts and skipping the pass animation. Button handlers switch music, charge for hints
 * (VIP, then free, then coins, then a video offer) and may show interstitials in an order taken
 * from remote config and saved in PlayerPrefs. A three-segment progress bar and a countdown show
 * the video ad-free privilege. The isDailyChallenge flag changes labels, analytics tags and hint
 * data, and SceneBuilder stays null until LoadGameView runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using SysaVo;

namespace PlumberGame
{
    /// <summary>
    /// Window controller whose lifecycle overrides from WindowViewController switch between
    /// background music and the game-start sound and refresh the hint and privilege widgets.
    /// </summary>
    public class PlumberGameView : WindowViewController
    {
        [SerializeField] Button homeButton;
        [SerializeField] Button backButton;
        [SerializeField] Image GameBg;
        [SerializeField] Image Bgframe;
        [SerializeField] RectTransform Gamearea;
        [SerializeField] Text levelTxt;
        [SerializeField] RectTransform levelBg;

        [SerializeField] Button restartButton;
        [SerializeField] Button hintButton;
        [SerializeField] Text m_HintContentText;
        [SerializeField] GameObject m_HintCoinIcon;
        [SerializeField] GameObject m_HintVIPIcon;

        FlowLightController m_FlowLight;
        /// <summary>
        /// Handle of the running hint lighting coroutine, kept so a new run can stop the previous
        /// one first.
        /// </summary>
        Coroutine m_HintLightingCoroutine;
        /// <summary>
        /// Created on first use by GetHintUsageModel and reused afterwards, with its position
        /// fields overwritten on every call.
        /// </summary>
        HintUsageModel m_HintUsageModel;

        [SerializeField] Image m_Cover;

        /// <summary>
        /// Touch blocker, hidden on every level load.
        /// </summary>
        public GameObject Notouch;
        PlumberGameSceneBuilder SceneBuilder;
        public GameSelectionController GameSelection;
        /// <summary>
        /// Static, so it is shared by all instances; reset in Start and EnterNextLevel and
        /// incremented once per hint played.
        /// </summary>
        public static int HintsUsed = 0;
        /// <summary>
        /// Set by SkipCarMove and cleared by LoadGameView, so it only reflects the current level.
        /// </summary>
        public bool hadSkipCarMove = false;

        
        public override void ViewWillClose()
        {
            Singleton<SysaVoSoundPlayer>.Instance.StopGameStart();
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }
        
        public override void ViewDidDisappear(WindowViewInfo topView)
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }

        /// <summary>
        /// Called when a view above this one closes. Input is re-enabled through the raycaster,
        /// music is stopped again and the hint label and privilege widget are refreshed. The
        /// refresh may pop the privilege alert.
        /// </summary>
        public override void ViewIsUncovered(WindowViewInfo closedView)
        {
            GetComponent<GraphicRaycaster>().enabled = true;
            Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
            UpdateHintBtn();
            CheckVideoRemoveAdsPrivilege();
        }

        void Awake()
        {
            // Cached here so onRestartClicked can read GameName from it.
            GameSelection = PlumberGameProgressManager.Instance;
            CoinIconView.PlaceCoinIconInView(transform, "slide_car_game_page", null);
        }

        /// <summary>
        /// Listeners are added only here, once per view instance. In daily mode no level is loaded
        /// here; only the label background is widened to 390 by 102.
        /// </summary>
        void Start()
        {
            HintsUsed = 0;
            if (!isDailyChallenge)
            {
                LoadGameView(PlumberGameManager.Instance.curlevel);
            } else {
                levelBg.sizeDelta = new Vector3(390f, 102f);
            }
            GamingViewAppearAnimation();
            homeButton.onClick.AddListener(onHomeClicked);
            backButton.onClick.AddListener(onBackClicked);
            restartButton.onClick.AddListener(onRestartClicked);
            hintButton.onClick.AddListener(onHintClicked);
            mVideoRemoveAdsButton.onClick.AddListener(OnVideoRemoveAdsButtonClick);

            StartCoroutine(StopBGM());
        }

        /// <summary>
        /// Waits 0.1 s and stops the background music. It then waits 0.5 s more if music is enabled
        /// (0 s if not) and plays the game-start sound.
        /// </summary>
        private IEnumerator StopBGM()
        {
            yield return new WaitForSeconds(0.1f);
            Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
            float delay = Singleton<SysaVoSoundPlayer>.Instance.CanPlayBGM ? 0.5f : 0f;
            yield return new WaitForSeconds(delay);
            Singleton<SysaVoSoundPlayer>.Instance.PlayGameStart();
        }

        /// <summary>
        /// The order matters: the level data must be loaded before getGameAreaSize reads it, and
        /// the builder needs its GamingView back-reference before BuildBlcoks and BuildScene run.
        /// The level label uses PlumberGameManager's curlevel, not the parameter. The global index
        /// is zero-based, so index 4 shows "Lv. 5". In daily mode the text is replaced, so progress
        /// 2 shows "Daily Puzzle 1-3".
        /// </summary>
        public void LoadGameView(PlumberGamelevel curlevel){
            PlumbergameDataManager.Instance.LoadPlumberGameData(curlevel);
           
            float gameAreaSize = PlumbergameDataManager.Instance.getGameAreaSize();
            Gamearea.sizeDelta = new Vector2(gameAreaSize, gameAreaSize);           
            
            SceneBuilder = new PlumberGameSceneBuilder(gameAreaSize, gameAreaSize);

            SceneBuilder.GamingView = this;
            SceneBuilder.BuildBlcoks();
            SceneBuilder.BuildScene();
            Notouch.SetActive(false);
            hadSkipCarMove = false;
            
            // Cleared so SkipCarMove ignores calls until the new level is passed.
            GameHadPass = false;

            UpdateHintBtn();
            ShowHintLightingAnimation();
            restartButton.interactable = true;
            PlumberGamelevel level = PlumberGameManager.Instance.curlevel;
            int id  = PlumberGameProgressManager.Instance.GameGlobalIndex(level.chapter, level.stage, level.level);
            levelTxt.text = "Lv. " + (id+1);
            if (isDailyChallenge) {
                levelTxt.text = "Daily Puzzle 1-" + (DailyChallengesManager.Instance.plumbergameProgress + 1);
            }
        }
        
        /// <summary>
        /// Does nothing until GameHadPass is set. Then it runs the pass action with zero delay and
        /// records that the animation was skipped.
        /// </summary>
        public void SkipCarMove() {
            if (this.GameHadPass) {
                hadSkipCarMove = true;
                SceneBuilder.GamePassAction(0.0f);
            }
        }
        
        
        /// <summary>
        /// Loads the given level and restarts the start sound. It then checks the state of
        /// PlumberGameManager's curlevel: anything other than future_play counts as playable. When
        /// it is playable, or in daily mode, at most one of three things happens, in priority
        /// order: the privilege check (which may pop its alert), the rate alert (never in daily
        /// mode), or the remove-ads alert after 0.5 s. Otherwise the free-trial-end alert is shown.
        /// </summary>
        public void EnterNextLevel(PlumberGamelevel nextlevel)
        {
            HintsUsed = 0;
            LoadGameView(nextlevel);
            StartCoroutine(StopBGM());
            PlumberGamelevel curLevel = PlumberGameManager.Instance.curlevel;
            bool HasNextLevel = (PlumberGameProgressManager.Instance.GameState(curLevel.chapter, curLevel.stage, curLevel.level) != GameCompleteState.future_play);
            
            if (HasNextLevel  || isDailyChallenge)
            {
                if (LetMeOutInterstitialsPrivilegeManager.Instance.ShouldPopPrivilegeAlert()) {
                    CheckVideoRemoveAdsPrivilege();
                } else if (LetMeOutRateManager.Instance.CanShowLikeAlert() && !isDailyChallenge) {
                    LetMeOutRateManager.Instance.DidShowLikeAlert();
                    GameObject view = WindowManagerV2.ShowView("SysaVoLikeUsAlert", (int)WindowLayerV2.Window, false, true, true);
                    int id  = PlumberGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);
                    CarPuzzlesBehaviorEventsHelper.LogShowratepage("plumber_pipe", id);
                    Singleton<EventLogger>.Instance.LogEvent("show_rate_page", string.Empty, string.Empty, null);
                    view.SetActive(true);
                } else {
                    StartCoroutine(ShowRemoveAdsDelay());
                }
            } else {
                SysaVoFinishTrialAlert.ShowFreeTrialEndAlert(curLevel.chapter, curLevel.stage, PlumberGameProgressManager.Instance);
            }

            // Also calls CheckVideoRemoveAdsPrivilege again, so the privilege alert check runs a
            // second time here.
            GamingViewAppearAnimation();
        }

        /// <summary>
        /// Returns at once for VIP users. Otherwise, if AfterFinishGameAdControl allows it, the
        /// continuous-ad counter is reset before the alert opens, and the alert is tagged with the
        /// game name for its own logging.
        /// </summary>
        void ShowRemoveAdsAlertIfNeed()
        {
            if (MonoSingleton<PurchaseManager>.Instance.Is_Vip)
            {
                return;
            }

            if (AfterFinishGameAdControl.CanShowRemoveAdAlert())
            {
                AfterFinishGameAdControl.ResetContinuousAdShowAfterLevelPass();
                var alert = WindowManagerV2.ShowView("SysaVoRemoveAdsAlert", (int)WindowLayerV2.Window, false, true, true).
                    GetComponent<SysaVo.SysaVoRemoveAdsAlert>();
                alert.game = "plumber_pipe";

                PlumberGamelevel curLevel = PlumberGameManager.Instance.curlevel;
                int id  = PlumberGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);
                CarPuzzlesBehaviorEventsHelper.LogShowNoAdsAlert("plumber_pipe", id);
            }
        }

        private IEnumerator ShowRemoveAdsDelay()
        {
            yield return new WaitForSeconds(0.5f);
            ShowRemoveAdsAlertIfNeed();
        }
        

        public void removeScene(){
            SceneBuilder.DestroyScene();
        }

        /// <summary>
        /// Closes every view down to the home view and logs whether the player came from the main
        /// game or the daily puzzle.
        /// </summary>
        private void onHomeClicked(){
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            WindowManagerV2.CloseToView("SliderCarHomeView");
            var from = "main_game";
            if (isDailyChallenge)
            {
                from = "daily_puzzle";
            }
            CarPuzzlesBehaviorEventsHelper.LogBackToHome("click_game_page_home_button", "plumber_pipe", from);
        }

        /// <summary>
        /// Closes this view. In normal mode it opens the game selection view only if that view is
        /// not already open (index below 0) and fills it with the current stage.
        /// </summary>
        private void onBackClicked(){
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            WindowManagerV2.CloseView();

            if (!isDailyChallenge) {
                if (WindowManagerV2.GetViewIndex("SlideCarSelectGameView") < 0)
                {
                    GameObject view = WindowManagerV2.ShowView("SlideCarSelectGameView", (int)WindowLayerV2.Window, true, true, true);
                    LetMeOutGameSelectionView selection = view.GetComponent<LetMeOutGameSelectionView>();
                    selection.GameSelection = PlumberGameProgressManager.Instance;
                    selection.from = "click_return_in_game_page";
                    selection.FillGames(0, PlumberGameManager.Instance.curlevel.stage);
                }
            }

        }

        /// <summary>
        /// Ignored while a hint is already playing. Payment is tried in a fixed order: VIP, then
        /// free hints, then coins; if none works, the video hint alert opens. UpdateHintBtn runs
        /// afterwards so the label shows the new free count or price.
        /// </summary>
        private void onHintClicked()
        {
            if (SceneBuilder.isplayHint) {
                return;
            }
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            if (HintDataManager.Instance.CanUseVipHint()) {
                HintDataManager.Instance.UseVipHint(GetHintUsageModel());
                ExcuteHintAction();
            } else if (HintDataManager.Instance.CanUseFreeHint()) {
                HintDataManager.Instance.UseFreeHint(GetHintUsageModel());
                ExcuteHintAction();
            } else if (HintDataManager.Instance.CanUseHintByCoins(GetHintUsageModel())) {
                HintDataManager.Instance.UseHintByCoins(GetHintUsageModel());
                ExcuteHintAction();
            } else {
                mShowHintAlert("click_hint_button");
            }

            UpdateHintBtn();
        }

        /// <summary>
        /// Returns the same instance each time. Chapter, stage, level and gameplay type are
        /// refreshed on every call, from the daily config (its game field is the level) or from the
        /// current level. A caller that keeps the reference sees these values change on the next
        /// call.
        /// </summary>
        internal HintUsageModel GetHintUsageModel()
        {
            if (m_HintUsageModel == null)
            {
                m_HintUsageModel = new HintUsageModel();
                m_HintUsageModel.Game = UserCoinManager.GameTypeForCoin.Plumber;
            }

            m_HintUsageModel.Chapter = isDailyChallenge ? DailyChallengesManager.Instance.CurPlumber.chapter : PlumberGameManager.Instance.curlevel.chapter;
            m_HintUsageModel.Stage = isDailyChallenge ? DailyChallengesManager.Instance.CurPlumber.stage : PlumberGameManager.Instance.curlevel.stage;
            m_HintUsageModel.Level = isDailyChallenge ? DailyChallengesManager.Instance.CurPlumber.game : PlumberGameManager.Instance.curlevel.level;
            m_HintUsageModel.GameplayType = GetGameplayType();

            return m_HintUsageModel;
        }

        UserCoinManager.GameplayTypeForCoin GetGameplayType()
        {
            return isDailyChallenge ?
                UserCoinManager.GameplayTypeForCoin.DailyChallenge : UserCoinManager.GameplayTypeForCoin.Normal;
        }

        /// <summary>
        /// Plays the hint on the board and counts it. Payment is done by the caller beforehand.
        /// </summary>
        void ExcuteHintAction()
        {
            SceneBuilder.GameHint();
            HintsUsed += 1;
        }

        public void DisableReStartBtn()
        {
            restartButton.interactable = false;
        }

        /// <summary>
        /// Opens the hint offer, tags it for logging and gives it a result callback. The callback
        /// always closes the top view. Only on success does it play the hint, count it and record
        /// it as paid by video.
        /// </summary>
        private void mShowHintAlert(string scenario)
        {
            GameObject view = WindowManagerV2.ShowView("SysaVoHintView", (int)WindowLayerV2.Window, false, true, true);
            SysaVoHintView alert = view.GetComponent<SysaVoHintView>();
            alert.scenario = scenario;
            alert.game = "plumber_pipe";
            alert.WatchvideoLogGameinfo = "plumber";
            if (isDailyChallenge)
            {
                alert.WatchvideoLogGameinfo = "daily_plumber";
            }
            PlumberGamelevel curLevel = PlumberGameManager.Instance.curlevel;
            int id = PlumberGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);
            CarPuzzlesBehaviorEventsHelper.LogShowUseHintAlert("plumber_pipe", id, scenario);
            alert.HintAlertResult = result => {
                WindowManagerV2.CloseView();
                if (result) {
                    SceneBuilder.GameHint();
                    HintsUsed += 1;
                    HintDataManager.Instance.UseHintByVideo(GetHintUsageModel());
                }
            };
        }

        /// <summary>
        /// Shows one of three states: VIP shows "MAX", available free hints show "x N" (3 free
        /// shows "x 3"), and otherwise the coin price is shown. The coin icon is hidden first so
        /// that only the price state shows it.
        /// </summary>
        private void UpdateHintBtn()
        {
            m_HintVIPIcon.SetActive(MonoSingleton<PurchaseManager>.Instance.Is_Vip);

            m_HintCoinIcon.SetActive(false);
            if (MonoSingleton<PurchaseManager>.Instance.Is_Vip)
            {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = "MAX";
            }
            else if (HintDataManager.Instance.CanUseFreeHint())
            {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = "x " + HintDataManager.Instance.CurrentFreeHintCount();
            }
            else
            {
                m_HintContentText.fontSize = 48;
                m_HintContentText.text = HintDataManager.Instance.HintPriceForCoins(GetHintUsageModel()).ToString();
                m_HintCoinIcon.SetActive(true);
            }
        }

        /// <summary>
        /// In daily mode the level to rebuild comes from the daily config, with its game field used
        /// as the level. Otherwise it is the current level. After the rebuild it may show an
        /// interstitial, logs the reset and replays the cover fade.
        /// </summary>
        private void onRestartClicked(){
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            PlumberGamelevel curlevel = PlumberGameManager.Instance.curlevel;
            if (isDailyChallenge)
            {
                var cfg = DailyChallengesManager.Instance.CurPlumber;
                curlevel = new PlumberGamelevel(cfg.chapter, cfg.stage, cfg.game);
            } else {
                curlevel = PlumberGameManager.Instance.curlevel;
            }
            int id  = PlumberGameProgressManager.Instance.GameGlobalIndex(curlevel.chapter, curlevel.stage, curlevel.level);
            SceneBuilder.reBuildScene(curlevel);
            mShowInterstitialAfterClickRestart();
            CarPuzzlesBehaviorEventsHelper.LogClickReset("plumber_pipe", id);
            Singleton<EventLogger>.Instance.LogAdCampaignSupportEvent("click_reset", mAdCampaignClickResetTimeConfig);
            Singleton<EventLogger>.Instance.LogEvent("game_replacement", "times", GameSelection.GameName(), null);
            GamingViewAppearAnimation();
        }

        /// <summary>
        /// Returns early when the remote switch is missing, no ad is ready, the switch is off, the
        /// global index is below game_level_limit or display_order is empty. display_order is split
        /// on commas, and a saved index picks the slot; an empty slot means no ad for that restart.
        /// With "1,,1" the restarts go: show, skip, show, then the index reaches 3 and resets to 0.
        /// </summary>
        private void mShowInterstitialAfterClickRestart()
        {
            if (GiftClient.GiftConfigCache.Instance.RemoteConfig.switchers_config.click_replacement == null)
            {
                return;
            }
            if (!GiftInterstitialAds.GiftInterstitialHelper.Instance.IsInterstitialReady("global"))
            {
                return;
            }

            PlumberGamelevel curLevel = PlumberGameManager.Instance.curlevel;
            int id = PlumberGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);

            var config = GiftClient.GiftConfigCache.Instance.RemoteConfig.switchers_config.click_replacement;
            if (!config.enable || id < config.game_level_limit)
            {
                return;
            }

            string orderInfo = config.display_order;
            if (string.IsNullOrEmpty(orderInfo))
            {
                return;
            }

            string adShowOrderKey = "Plumber_ShowInterstitialAfterClickRestartKey";
            int adShowOrder = PlayerPrefs.GetInt(adShowOrderKey, 0);
            string[] slots = orderInfo.Split(new string[] { "," }, System.StringSplitOptions.None);

            // Also covers an index saved under a longer, earlier order list.
            if (adShowOrder >= slots.Length)
            {
                adShowOrder = 0;
            }

            string slot = slots[adShowOrder];

            if (!string.IsNullOrEmpty(slot))
            {
                if (!Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds())
                {
                    GiftInterstitialAds.GiftInterstitialHelper.Instance.SetInterstitialDidClickHandler(InterstitialDidClickHandler);
                    GiftInterstitialAds.GiftInterstitialHelper.Instance.SetInterstitialDidImpressionHandler(InterstitialDidImpressionHandler);
                    GiftInterstitialAds.GiftInterstitialHelper.Instance.SetInterstitialDidDismissHandler(InterstitialDidDismissHandler);

                    GiftInterstitialAds.GiftInterstitialHelper.Instance.ShowInterstitial("plumber_click_replacement", "global");

                    // Read by InterstitialDidDismissHandler to work out how long the ad was on
                    // screen.
                    mInterstitialsStartTime = Time.realtimeSinceStartup;
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(true, "interstitial", GiftInterstitialAds.GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
                }
                else
                {
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(false, "interstitial", GiftInterstitialAds.GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
                }
            }
            // The index moves on even when the slot was empty or ads were suppressed by the
            // privilege.
            adShowOrder++;

            PlayerPrefs.SetInt(adShowOrderKey, adShowOrder);
            PlayerPrefs.Save();
        }

        private void InterstitialDidClickHandler(string platform, string placementKey, string placementId)
        {
            Singleton<EventLogger>.Instance.LogDidClickInterstitial("plumber_replacement", placementKey, placementId, platform);
        }

        private void InterstitialDidImpressionHandler(string platform, string placementKey, string placementId)
        {
            Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
            CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("click_reset", platform, placementId);
            Singleton<EventLogger>.Instance.LogInterstitialDidImpression("plumber_replacement", placementKey, placementId, platform);
        }

        private void InterstitialDidDismissHandler(string platform, string placementKey, string placementId)
        {
            // Elapsed time is cast to int, so 7.8 s is logged as 7.
            CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(placementId, platform, (int)(Time.realtimeSinceStartup - mInterstitialsStartTime));
        }
        
        /// <summary>
        /// Plays the cover fade and refreshes the privilege widget.
        /// </summary>
        public void GamingViewAppearAnimation()
        {
            StartCoroutine(ShowAppearAnimation());
            CheckVideoRemoveAdsPrivilege();
        }

        /// <summary>
        /// The cover is made fully opaque, then after one frame moved to the last sibling so it
        /// draws above everything else. It then fades to transparent over 0.25 s.
        /// </summary>
        private IEnumerator ShowAppearAnimation()
        {
            m_Cover.color = new Color(m_Cover.color.r, m_Cover.color.g, m_Cover.color.b, 1f);
            yield return null;
            m_Cover.transform.SetAsLastSibling();
            m_Cover.DOFade(0f, 0.25f);
        }
        
        /// <summary>
        /// Stops any earlier run before starting a new one, so only one instance runs at a time.
        /// </summary>
        private void ShowHintLightingAnimation()
        {
            if (m_HintLightingCoroutine != null) {
                StopCoroutine(m_HintLightingCoroutine);
            }

            m_HintLightingCoroutine = StartCoroutine(_ShowHintLightingAnimation());
        }

        private IEnumerator _ShowHintLightingAnimation()
        {
            yield return null;
        }

        /// <summary>
        /// The widget is shown or hidden depending on the privilege manager. While the ad-free
        /// period is active, a minutes:seconds countdown is shown, so 125 s reads "02:05". Removing
        /// the handler before adding it keeps repeated calls from subscribing twice. Otherwise the
        /// bar segments are first all set to filled, then the ones beyond the impression count are
        /// set to empty. A count of 0 empties all three, 1 keeps the first, 2 keeps two, and 3 or
        /// more keeps all three filled.
        /// </summary>
        public void CheckVideoRemoveAdsPrivilege()
        {
            if (!LetMeOutInterstitialsPrivilegeManager.Instance.ShouldShowFloatPrivilegeWindow())
            {
                mVideoRemoveAdsButton.gameObject.SetActive(false);
            }
            else
            {
                mVideoRemoveAdsButton.gameObject.SetActive(true);

                if (LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds())
                {
                    mProgressBar.gameObject.SetActive(false);
                    mCountDownText.gameObject.SetActive(true);
                    long leftTime = LetMeOutInterstitialsPrivilegeManager.Instance.GetAdPrivilegeLeftTimeSeconds();
                    System.TimeSpan ts = System.TimeSpan.FromSeconds(leftTime);
                    mCountDownText.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                    mCountDownText.GetComponent<CountDownUtil>().StartCountDown(leftTime);
                    mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                    mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
                }
                else
                {
                    mProgressBar.gameObject.SetActive(true);
                    mCountDownText.gameObject.SetActive(false);

                    mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
                    mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
                    mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);

                    int videoAdsImpressionCount = LetMeOutInterstitialsPrivilegeManager.Instance.GetCurrentVideoAdsImpressionCount();
                    if (videoAdsImpressionCount < 1)
                    {
                        mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                        mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                        mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                    }
                    else if (videoAdsImpressionCount < 2)
                    {
                        mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                        mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                    }
                    else if (videoAdsImpressionCount < 3)
                    {
                        mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
                    }
                }
            }

            // Checked whether or not the widget is shown. In daily mode the tag becomes
            // "daily_puzzleplumber_pipe".
            if (LetMeOutInterstitialsPrivilegeManager.Instance.ShouldPopPrivilegeAlert())
            {
                var controller = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window, false, true, true).
                    GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
                if (isDailyChallenge)
                {
                    controller.game = "daily_puzzle" + gameName;
                }
                else {
                    controller.game = gameName;
                }
            }
        }

        public void LightUpVideoTaskProgressBar(int videoImpressionCount)
        {
            StartCoroutine(LightUpProgressBarAnimation(videoImpressionCount));
        }

        /// <summary>
        /// The flash takes 0.4 s. After 0.6 s the privilege is marked as qualified and the
        /// countdown starts, with the same handler resubscription as in
        /// CheckVideoRemoveAdsPrivilege.
        /// </summary>
        public void PlayCountdownBeginningAnimation()
        {
            StartCoroutine(FlashAllProgressBarAnimation());

            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                LetMeOutInterstitialsPrivilegeManager.Instance.MarkAdPrivilegeQualified(gameName);
                long leftTime = LetMeOutInterstitialsPrivilegeManager.Instance.GetAdPrivilegeLeftTimeSeconds();
                System.TimeSpan ts = System.TimeSpan.FromSeconds(leftTime);
                mCountDownText.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                mCountDownText.GetComponent<CountDownUtil>().StartCountDown(leftTime);
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
            }, 0.6f);
        }

        /// <summary>
        /// Picks the segment for the impression count. Counts other than 1 to 3 fall back to the
        /// first segment. For the first impression the button is faded in from transparent, since
        /// it may be hidden until then. The segment brightens over 0.2 s and returns to the fill
        /// color after 0.4 s.
        /// </summary>
        private IEnumerator LightUpProgressBarAnimation(int videoImpressionCount)
        {
            Image targetImage = mFirstProgressBar;
            if (videoImpressionCount == 1)
            {
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0);
                mVideoRemoveAdsButton.gameObject.SetActive(true);
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
                targetImage = mFirstProgressBar;
            }
            else if (videoImpressionCount == 2)
            {
                targetImage = mMiddleProgressBar;
            }
            else if (videoImpressionCount == 3)
            {
                targetImage = mEndProgressBar;
            }

            targetImage.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
            yield return new WaitForSeconds(0.4f);
            targetImage.DOColor(ColorUtil.HexToColor(ProgressBarFillColor), 0.2f);
        }

        /// <summary>
        /// All segments light up over 0.2 s and then fade out over 0.2 s while the countdown text,
        /// made visible but transparent, fades in.
        /// </summary>
        private IEnumerator FlashAllProgressBarAnimation()
        {
            mFirstProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
            mMiddleProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
            mEndProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
            yield return new WaitForSeconds(0.2f);
            mCountDownText.gameObject.SetActive(true);
            mCountDownText.DOFade(0, 0);
            mFirstProgressBar.DOFade(0, 0.2f);
            mMiddleProgressBar.DOFade(0, 0.2f);
            mEndProgressBar.DOFade(0, 0.2f);
            yield return new WaitForSeconds(0.2f);
            mCountDownText.DOFade(1, 0.2f);
        }

        /// <summary>
        /// Does nothing during the ad-free period. Otherwise it opens the privilege progress alert
        /// with the same game tag rule as CheckVideoRemoveAdsPrivilege.
        /// </summary>
        private void OnVideoRemoveAdsButtonClick()
        {
            if (LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds())
            {
                return;
            }

            var controller = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window, false, true, true).
                    GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
            if (isDailyChallenge)
            {
                controller.game = "daily_puzzle" + gameName;
            }
            else {
                controller.game = gameName;
            }
        }

        /// <summary>
        /// Negative counts are clamped to 0. At zero the button fades and the handler is removed
        /// 0.1 s later. If the privilege has already ended when a tick arrives, this happens at
        /// once.
        /// </summary>
        private void OnCountDown(long seconds)
        {
            if (LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds())
            {
                seconds = System.Math.Max(0, seconds);
                System.TimeSpan ts = System.TimeSpan.FromSeconds(seconds);
                mCountDownText.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                if (seconds <= 0)
                {
                    MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                    {
                        mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                        mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
                    }, 0.1f);
                }
            }
            else
            {
                mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
            }
        }

        #region Field

        /// <summary>
        /// Restart-count thresholds passed with the click_reset ad campaign event.
        /// </summary>
        private List<int> mAdCampaignClickResetTimeConfig = new List<int>() {5, 10, 15};

        /// <summary>
        /// Hex colors for empty, filled and flashing progress segments, converted with
        /// ColorUtil.HexToColor each time they are used.
        /// </summary>
        private string ProgressBarEmptyColor = "#b1d4e0";
        private string ProgressBarFillColor = "#ffaf00";
        private string ProgressBarLightUpColor = "#ffe320";

        /// <summary>
        /// Cleared on every level load; SkipCarMove acts only while it is true.
        /// </summary>
        public bool GameHadPass = false;

        /// <summary>
        /// Used as the privilege alert game tag and as the key for MarkAdPrivilegeQualified.
        /// </summary>
        private string gameName = "plumber_pipe";

        private float mInterstitialsStartTime;

        [SerializeField] Button mVideoRemoveAdsButton;
        [SerializeField] GameObject mProgressBar;
        [SerializeField] Image mFirstProgressBar;
        [SerializeField] Image mMiddleProgressBar;
        [SerializeField] Image mEndProgressBar;
        [SerializeField] Text mCountDownText;

        public System.Action DailyPuzzlePassed;

        /// <summary>
        /// Read by Start, so it must be set before the view's first frame.
        /// </summary>
        public bool isDailyChallenge;
        #endregion
    }
}
