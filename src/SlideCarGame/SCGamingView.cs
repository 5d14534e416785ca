/*
 * Runs one slide-car puzzle level as a window view: Awake shows a cover and calls InitGame, which
 * loads the puzzle's layout into the game area, plays the appear animation and then picks at most
 * one pop-up (ad privilege, rating or remove-ads) or a trial-end alert. Start then wires the
 * buttons and records the game start. Hint, reset, undo, redo, back and home handlers read the
 * shared SCGamingManager singleton for the current chapter, stage and game, and log events keyed
 * by the global game index. A second group of methods drives the watch-video-to-remove-ads float
 * button: a three-segment progress bar, then a countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSettings;
using SysaVo;
using AppsFlyerSDK;
using DG.Tweening;
using GiftClient;
using GiftInterstitialAds;

namespace SlideCarGame
{
	/// <summary>
	/// Window controller for the puzzle page; its flow depends on Awake running InitGame before
	/// Start wires the buttons.
	/// </summary>
	public class SCGamingView : WindowViewController {

		[SerializeField]
		Image m_Cover = null;
		[SerializeField]
		GameObject mNoTouch = null;
		[SerializeField]
		GameObject mGameArea = null;

		[SerializeField]
		Button mHintButton = null;

		[SerializeField]
		Button mResetButton = null;
		[SerializeField]
		Button mUndoButton = null;
		[SerializeField]
		Button mRedoButton = null;
		[SerializeField]
		Button mBackButton = null;

		[SerializeField]
		Button mHomeButton = null;

		[SerializeField]
		Text mTitleText = null;

		/// <summary>
		/// Passed unchanged to LogAdCampaignSupportEvent on every reset click.
		/// </summary>
		List<int> mAdCampaignClickResetTimeConfig = new List<int>() { 5, 10, 15 };

		[SerializeField]
		Text m_HintContentText = null;
		[SerializeField]
		GameObject m_HintCoinIcon = null;
		[SerializeField]
		GameObject m_HintVIPIcon = null;

		public System.Action DailyPuzzlePassedAction;

		/// <summary>
		/// Static, so it counts every hint applied by any instance; it is only incremented here, in
		/// ExcuteHintAction.
		/// </summary>
		public static int HintsUsed = 0;
		/// <summary>
		/// Built lazily by GetHintUsageModel and reused.
		/// </summary>
		HintUsageModel m_HintUsageModel;
		/// <summary>
		/// Set when a reset interstitial is shown and read on dismiss to log how long it stayed
		/// open.
		/// </summary>
		float mInterstitialsStartTime = 0;
		[SerializeField]
		Button mVideoRemoveAdsButton;
		[SerializeField]
		GameObject mProgressBar;
		[SerializeField]
		Image mFirstProgressBar;
		[SerializeField]
		Image mMiddleProgressBar;
		[SerializeField]
		Image mEndProgressBar;
		[SerializeField]
		Text mCountDownText;

		/// <summary>
		/// The three hex colors below mark a progress segment as empty, filled, or briefly lit
		/// while it changes.
		/// </summary>
		string ProgressBarEmptyColor = "#b1d4e0";

		string ProgressBarFillColor = "#ffaf00";
		string ProgressBarLightUpColor = "#ffe320";

		/// <summary>
		/// Game key passed to the privilege progress alert and to MarkAdPrivilegeQualified.
		/// </summary>
		string gameName = "sysavo";

		/// <summary>
		/// Stops the game-start sound and resumes background music as the view closes.
		/// </summary>
		public override void ViewWillClose()
		{
			SysaVoSoundPlayer.Instance.StopGameStart();
			SysaVoSoundPlayer.Instance.PlayBGM();
		}

		public override void ViewDidDisappear(WindowViewInfo topView)
		{
			SysaVoSoundPlayer.Instance.PlayBGM();
		}

		/// <summary>
		/// Called when a view above this one closes: re-enables input, stops background music again
		/// and refreshes the hint label and ad-privilege button, since a purchase or a watched
		/// video may have changed them.
		/// </summary>
		public override void ViewIsUncovered (WindowViewInfo closedView)
		{
			this.GetComponent<GraphicRaycaster>().enabled = true;
			SysaVoSoundPlayer.Instance.StopBGM(true);
			UpdateHintBtn();
			CheckVideoRemoveAdsPrivilege();
		}

		/// <summary>
		/// Stops background music after 0.1 s, then plays the game-start sound; the extra 0.5 s
		/// wait applies only when CanPlayBGM is true, so with music off the sound starts right
		/// after the stop.
		/// </summary>
		IEnumerator StopBGM()
		{
			yield return new WaitForSeconds (0.1f);
			SysaVoSoundPlayer.Instance.StopBGM(true);
			float delay = SysaVoSoundPlayer.Instance.CanPlayBGM ? 0.5f : 0;
			yield return new WaitForSeconds (delay);
			SysaVoSoundPlayer.Instance.PlayGameStart();
		}

		/// <summary>
		/// The cover is activated before InitGame so that ShowAppearAnimation can fade it out over
		/// the freshly laid-out board.
		/// </summary>
		void Awake()
		{
			CoinIconView.PlaceCoinIconInView(this.transform, "slide_car_game_page", null);
			m_Cover.gameObject.SetActive(true);
			InitGame ();
		}

		// SlideCar
		void Start()
		{
			// Listeners are added here, once; InitGame already ran from Awake, so the board is in
			// place before any button can fire.
			mHintButton.onClick.AddListener(onHintButton);
			mResetButton.onClick.AddListener(onResetButton);
			mUndoButton.onClick.AddListener(OnUndoButton);
			mRedoButton.onClick.AddListener(OnRedoButton);
			mBackButton.onClick.AddListener(onBackClick);
			mHomeButton.onClick.AddListener(OnHomeButton);
			mVideoRemoveAdsButton.onClick.AddListener(OnVideoRemoveAdsButtonClick);

			SCGamePlayInfos.RecordGameStart(SCGamingManager.Instance.currentGameInfo.Chapter,
				SCGamingManager.Instance.currentGameInfo.Stage,
				SCGamingManager.Instance.currentGameInfo.Game);
			SCGamePlayInfos.EnterGame(SCGamingManager.Instance.currentGameInfo.Chapter,
				SCGamingManager.Instance.currentGameInfo.Stage,
				SCGamingManager.Instance.currentGameInfo.Game);

		}

		public void GamingViewAppearAnimation()
		{
			ActivateNoTouch(false);
			ActivateRedoButton (false);
			ActivateUndoButton (false);
			UpdateHintBtn();

			StartCoroutine(ShowAppearAnimation());
			StartCoroutine(StopBGM());
			CheckVideoRemoveAdsPrivilege();
		}

		IEnumerator ShowAppearAnimation()
		{
			// 先调整遮罩透明度为 1
			this.m_Cover.color = new Color(m_Cover.color.r, m_Cover.color.g, m_Cover.color.b, 1);

			// One frame passes with the cover opaque before it is moved to the front.
			yield return null;
			// 再把遮罩移至最前
			this.m_Cover.transform.SetAsLastSibling();

			// 遮罩在最前渐显消失：
			// 避免顶层渲染的时候遮挡障碍物渐显、渐隐、更替的过程
			m_Cover.DOFade(0, 0.25f);

			// Re-enables input on this view.
			GraphicRaycaster clickable = GetComponent<GraphicRaycaster>();
			if (clickable != null) clickable.enabled = true;

			/// 这些事情一定要完成
			/// 1. 游戏状态的归一化
			/// 2. 背景动画中障碍的状态归一化
			Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(0.8f, 0);
			// Every movable cube is scaled to 0 at once so the staggered growth below starts from
			// nothing; fixed cubes keep their size.
			for (var i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
			{
				SCCubeModel cube = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
				if (cube.Movable)
				{
					cube.cubeTransform.DOScale(0f, 0f).SetAutoKill();
				}
			}
			// A frame passes so the zero scales are applied before the grow tweens are built.
			yield return null;

			// 先让目标砖块放大一点: 0.8 -> 1.1 -> 1
			Sequence gameAreaSeq = DOTween.Sequence();
			// Target car goes 0.8 to 1.1 in 0.08 s, then settles at 1.0 in 0.02 s.
			gameAreaSeq.Append(Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(1.1f, 0.08f))
				.Append(Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(1.0f, 0.02f));

			Sequence cubeSeq = DOTween.Sequence();
			// 再让棋盘中的砖块排着放大一下
			float cubeAppearanceDelay = 0.0f;
			int delayFactor = 0;
			for (var i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
			{
				SCCubeModel cube = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
				if (cube.Movable)
				{
					// The stagger follows diagonals: a cube at x 2, y 3 gets factor 5 and starts
					// growing 0.25 s in, and cubes on the same diagonal start together.
					delayFactor = cube.xIndex + cube.yIndex;
					cubeAppearanceDelay = delayFactor * 0.05f;
					cubeSeq.Insert(cubeAppearanceDelay, cube.cubeTransform.DOScale(1.08f, 0.06f)).Append(cube.cubeTransform.DOScale(1.0f, 0.02f));
				}
			}

			// The cube sequence is placed at time 0 of the car sequence, so both run together.
			gameAreaSeq.Insert(0, cubeSeq).SetAutoKill();
		}
		/// <summary>
		/// Loads the current puzzle into the board and chooses what to show on entry; it runs from
		/// Awake.
		/// </summary>
		public void InitGame()
		{
			GameSelectionInfo currentGame =
			Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex =
			SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter,
			currentGame.Stage, currentGame.Game);
			// Puzzle data and the title are one-based: global index 0 loads puzzle 1 and shows
			// "Lv. 1".
			int puzzleIndex = gameIndex + 1;

			Debug.Log("当前游戏下标：" + puzzleIndex);

			SCGameDataConfig puzzleModle = Singleton<SCGameDataManager>.Instance.GetPuzzleModel(puzzleIndex);
			List<int> data = puzzleModle.data;
			List<int> successPath = puzzleModle.succPath;
			int width = puzzleModle.widthNum;
			int height = puzzleModle.heightNum;

			// 标题显示关数
			mTitleText.text = "Lv. " + puzzleIndex.ToString();

			// 游戏界面
			mGameArea.GetComponent<SCGameAreaLayout>().InitWithLayoutData(data, width, height, successPath);

			// 游戏界面弹出动画
			GamingViewAppearAnimation();

			// True for any state except future_play; a future_play level outside the daily puzzle
			// gets the trial-end alert instead of ad pop-ups.
			bool isNotFreePlay = SlideCarGameProgressManager.Instance.GameState(currentGame.Chapter, currentGame.Stage, currentGame.Game) != GameCompleteState.future_play;
			// Only the first true branch runs: privilege alert, then rating alert (never for the
			// daily puzzle), then the delayed remove-ads check.
			if (isNotFreePlay || Singleton<SCGamingManager>.Instance.isDailyPuzzle)
			{
				if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldPopPrivilegeAlert())
				{
					CheckVideoRemoveAdsPrivilege();
				}
				else if (Singleton<LetMeOutRateManager>.Instance.CanShowLikeAlert() && !Singleton<SCGamingManager>.Instance.isDailyPuzzle)
				{
					Singleton<LetMeOutRateManager>.Instance.DidShowLikeAlert();
					// The rating alert is marked as shown before it opens, so CanShowLikeAlert has
					// its new state for the next entry.
					GameObject go = WindowManagerV2.ShowView("SysaVoLikeUsAlert", (int)WindowLayerV2.Window, false);
					CarPuzzlesBehaviorEventsHelper.LogShowratepage("slide_car", gameIndex);
					EventLogger.Instance.LogEvent ("show_rate_page");

					go.SetActive(true);
				}
				else
				{
					// The remove-ads check runs 0.5 s later through ShowRemoveAdsDelay.
					StartCoroutine (ShowRemoveAdsDelay ());
				}
			}
			else
			{
				SysaVoFinishTrialAlert.ShowFreeTrialEndAlert(currentGame.Chapter, currentGame.Stage, SlideCarGameProgressManager.Instance);
			}

			// Runs last, so for the daily puzzle this title replaces the "Lv." one; progress 0
			// shows "Daily Puzzle 2-1".
			if (Singleton<SCGamingManager>.Instance.isDailyPuzzle)
			{
				mTitleText.text = "Daily Puzzle 2-" + (Singleton<DailyChallengesManager>.Instance.SliderCarProgress + 1);
			}
		}

		/// <summary>
		/// Delays ShowRemoveAdsAlertIfNeed by 0.5 s.
		/// </summary>
		IEnumerator ShowRemoveAdsDelay()
		{
			yield return new WaitForSeconds (0.5f);
			ShowRemoveAdsAlertIfNeed ();
		}

		/// <summary>
		/// 如果需要，显示当前游戏界面的 广告去除 悬浮窗口
		/// </summary>
		private void ShowRemoveAdsAlertIfNeed()
		{
			// 已购买 VIP，不提示广告去除悬浮窗
			if (PurchaseManager.Instance.Is_Vip)
			{
				return;
			}

			// 需要显示去除广告的提示窗口
			if (AfterFinishGameAdControl.CanShowRemoveAdAlert())
			{
				// The after-level ad streak is reset before the alert opens.
				AfterFinishGameAdControl.ResetContinuousAdShowAfterLevelPass();

				// 弹出去除广告提示
				GameObject removeAdsAlertView = WindowManagerV2.ShowView("SysaVoRemoveAdsAlert", (int)WindowLayerV2.Window, false);
				var removeAdsAlert = removeAdsAlertView.GetComponent<SysaVo.SysaVoRemoveAdsAlert>();

				removeAdsAlert.game = "slide_car";

				GameSelectionInfo currentGame = Singleton<SCGamingManager>.Instance.currentGameInfo;
				int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter, currentGame.Stage, currentGame.Game);
				CarPuzzlesBehaviorEventsHelper.LogShowNoAdsAlert("slide_car", gameIndex);
			}
		}

		/// <summary>
		/// Tries the hint sources in a fixed order (VIP, free, coins) and uses the first one
		/// available; if none is, it opens the hint alert, where a hint can be earned by video. The
		/// label is refreshed afterwards in every case.
		/// </summary>
		void onHintButton()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			if (Singleton<HintDataManager>.Instance.CanUseVipHint())
			{
				Singleton<HintDataManager>.Instance.UseVipHint(GetHintUsageModel());
				ExcuteHintAction();
			}
			else if (Singleton<HintDataManager>.Instance.CanUseFreeHint())
			{
				Singleton<HintDataManager>.Instance.UseFreeHint(GetHintUsageModel());
				ExcuteHintAction();
			}
			else if (Singleton<HintDataManager>.Instance.CanUseHintByCoins(GetHintUsageModel()))
			{
				Singleton<HintDataManager>.Instance.UseHintByCoins(GetHintUsageModel());
				ExcuteHintAction();
			}
			else
			{
				mShowHintAlert("click_hint_button");
			}

			UpdateHintBtn();
		}

		/// <summary>
		/// Shows the hint on the board and counts it in HintsUsed.
		/// </summary>
		void ExcuteHintAction()
		{
			mGameArea.GetComponent<SCGameAreaLayout>().ShowHint(true);
			HintsUsed++;
		}

		/// <summary>
		/// Returns the cached model with chapter, stage, level and gameplay type refreshed from the
		/// current game; the game type is set only once, when the model is first created.
		/// </summary>
		internal HintUsageModel GetHintUsageModel()
		{
			if (m_HintUsageModel == null)
			{
				m_HintUsageModel = new HintUsageModel();
				m_HintUsageModel.Game = UserCoinManager.GameTypeForCoin.SliderCar;
			}

			m_HintUsageModel.Chapter = Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter;
			m_HintUsageModel.Stage = Singleton<SCGamingManager>.Instance.currentGameInfo.Stage;
			m_HintUsageModel.Level = Singleton<SCGamingManager>.Instance.currentGameInfo.Game;
			m_HintUsageModel.GameplayType = GetGameplayType();

			return m_HintUsageModel;
		}

		/// <summary>
		/// Casts 1 for the daily puzzle and 0 otherwise to the gameplay enum.
		/// </summary>
		UserCoinManager.GameplayTypeForCoin GetGameplayType()
		{
			return (UserCoinManager.GameplayTypeForCoin)(Singleton<SCGamingManager>.Instance.isDailyPuzzle ? 1 : 0);
		}

		/// <summary>
		/// Opens the hint alert with logging info; the daily puzzle overrides only the video-log
		/// game name.
		/// </summary>
		void mShowHintAlert(string scenario)
		{
			GameObject go = WindowManagerV2.ShowView("SysaVoHintView", (int)WindowLayerV2.Window, false);
			SysaVoHintView view = go.GetComponent<SysaVoHintView>();
			view.scenario = scenario;
			view.game = GameConstants.Game.slide_car.ToString();
			view.WatchvideoLogGameinfo = GameConstants.Game.slide_car.ToString();
			if (Singleton<SCGamingManager>.Instance.isDailyPuzzle)
			{
				view.WatchvideoLogGameinfo = GameConstants.DailyChallengeGame.daily_slide_car.ToString();
			}
			GameSelectionInfo currentGame = Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex =
			SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter,
			currentGame.Stage, currentGame.Game);
			CarPuzzlesBehaviorEventsHelper.LogShowUseHintAlert(GameConstants.Game.slide_car.ToString(), gameIndex, scenario);
			// On any result the alert window is closed; only a true result applies the hint and
			// records it as a video hint.
			view.HintAlertResult = delegate(bool result) {
				WindowManagerV2.CloseView((int)WindowLayerV2.Window);
				if (result) {
					ExcuteHintAction();
					Singleton<HintDataManager>.Instance.UseHintByVideo(GetHintUsageModel());
				}
			};
		}

		/// <summary>
		/// VIP shows "MAX" with the VIP icon; otherwise free hints show "x" and their count; with
		/// neither, the coin price is shown with the coin icon.
		/// </summary>
		void UpdateHintBtn()
		{
			m_HintVIPIcon.SetActive(PurchaseManager.Instance.Is_Vip);
			m_HintCoinIcon.SetActive(false);
			if (PurchaseManager.Instance.Is_Vip)
			{
				m_HintContentText.fontSize = 48;
				m_HintContentText.text = "MAX";
			}
			else if (Singleton<HintDataManager>.Instance.CanUseFreeHint())
			{
				m_HintContentText.fontSize = 48;
				m_HintContentText.text = "x " + Singleton<HintDataManager>.Instance.CurrentFreeHintCount();
			}
			else
			{
				m_HintContentText.fontSize = 48;
				m_HintContentText.text = Singleton<HintDataManager>.Instance.HintPriceForCoins(GetHintUsageModel()).ToString();
				m_HintCoinIcon.SetActive(true);
			}
		}

		/// <summary>
		/// Closes the top window view; for a normal level it also makes sure a level selection view
		/// exists and records a failure if the level was played.
		/// </summary>
		void onBackClick()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			WindowManagerV2.CloseView((int)WindowLayerV2.Window);



			if (!Singleton<SCGamingManager>.Instance.isDailyPuzzle)
			{//每日一题的时候，直接返回 LetMeOutHome
				// A negative index means no selection view is open under this one, so a new one is
				// created and filled for the current chapter and stage.
				if (WindowManagerV2.GetViewIndex("SlideCarSelectGameView", (int)WindowLayerV2.Window) < 0)
				{
					GameObject selectView = WindowManagerV2.ShowView("SlideCarSelectGameView", (int)WindowLayerV2.Window, true);
					LetMeOutGameSelectionView gameSelectView = selectView.GetComponent<LetMeOutGameSelectionView>();
					gameSelectView.GameSelection = SlideCarGameProgressManager.Instance;
					gameSelectView.from = "click_return_in_game_page";
					gameSelectView.FillGames(Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter,
						Singleton<SCGamingManager>.Instance.currentGameInfo.Stage);
				}

				// The failure is recorded only when the level counts as played.
				if (SCGamePlayInfos.DidGamePlayed(Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter,
					Singleton<SCGamingManager>.Instance.currentGameInfo.Stage,
					Singleton<SCGamingManager>.Instance.currentGameInfo.Game))
				{
					SCGamePlayInfos.RecordGameFailed(Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter,
						Singleton<SCGamingManager>.Instance.currentGameInfo.Stage,
						Singleton<SCGamingManager>.Instance.currentGameInfo.Game);
				}
			}
		}

		/// <summary>
		/// Resets the board, may show an interstitial, logs the reset and replays the appear
		/// animation as if the level had just opened.
		/// </summary>
		void onResetButton()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			mGameArea.GetComponent<SCGameAreaLayout>().ResetGameArea();

			mShowInterstitialAfterClickRestart();

			GameSelectionInfo currentGame =
				Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex =
				SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter,
				currentGame.Stage, currentGame.Game);
			CarPuzzlesBehaviorEventsHelper.LogClickReset(GameConstants.Game.slide_car.ToString(), gameIndex);
			EventLogger.Instance.LogAdCampaignSupportEvent("click_reset", mAdCampaignClickResetTimeConfig);
			EventLogger.Instance.LogEvent ( "game_replacement", "times", "slide_Car");

			GamingViewAppearAnimation();

			// The restart is logged as a new start and the abandoned try as a failure.
			SCGamePlayInfos.RecordGameStart(currentGame.Chapter, currentGame.Stage, currentGame.Game);
			SCGamePlayInfos.RecordGameFailed(currentGame.Chapter, currentGame.Stage, currentGame.Game);
		}

		/// <summary>
		/// Shows an interstitial on some reset clicks, driven by a remote switcher; it returns
		/// early if the switcher is missing, no global interstitial is ready, it is disabled, the
		/// level is below its limit, or display_order is empty.
		/// </summary>
		void mShowInterstitialAfterClickRestart()
		{
			if (GiftConfigCache.Instance.RemoteConfig.switchers_config.click_replacement == null)
			{
				return;
			}

			if (GiftInterstitialHelper.Instance.IsInterstitialReady("global") == false)
			{
				return;
			}

			GameSelectionInfo currentGame = Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter, currentGame.Stage, currentGame.Game);

			var switcher = GiftConfigCache.Instance.RemoteConfig.switchers_config.click_replacement;
			// The limit is compared with the zero-based global index, so a limit of 10 first
			// allows puzzle 11 ("Lv. 11").
			if (!switcher.enable || gameIndex < switcher.game_level_limit)
			{
				return;
			}

			string switcherDisplayOrder = switcher.display_order;
			if (string.IsNullOrEmpty(switcherDisplayOrder))
			{
				return;
			}
			string switcherTimesKey = "slide_car_ShowInterstitialAfterClickRestartKey";

			// A counter saved in PlayerPrefs walks through the comma-separated display_order; with
			// "1,,1" the clicks show, skip, show, then the counter wraps to the first entry.
			int currentTimes = PlayerPrefs.GetInt(switcherTimesKey, 0);
			string[] progress = switcherDisplayOrder.Split(',');
			if (currentTimes >= progress.Length)
			{
				currentTimes = 0;
			}

			// An empty entry skips the ad, but the counter still advances below.
			string display = progress[currentTimes];
			if (!string.IsNullOrEmpty(display))
			{
				if (!Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds())
				{
					GiftInterstitialHelper.Instance.SetInterstitialDidClickHandler(InterstitialDidClickHandler);
					GiftInterstitialHelper.Instance.SetInterstitialDidImpressionHandler(InterstitialDidImpressionHandler);
					GiftInterstitialHelper.Instance.SetInterstitialDidDismissHandler(InterstitialDidDismissHandler);
					GiftInterstitialHelper.Instance.ShowInterstitial("slide_car_click_replacement", "global");
					mInterstitialsStartTime = Time.realtimeSinceStartup;

					CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(true, "interstitial", GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
				}
				else
				{
					CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(false, "interstitial", GiftInterstitialHelper.Instance.IsInterstitialReady("global"));
				}
			}

			// Advanced and saved after every click that gets past the early returns, whether or
			// not an ad was shown.
			currentTimes += 1;
			PlayerPrefs.SetInt(switcherTimesKey, currentTimes);
			PlayerPrefs.Save();
		}

		void InterstitialDidClickHandler(string platform, string placementKey, string placementId)
		{
			EventLogger.Instance.LogDidClickInterstitial("slide_car_replacement", placementKey, placementId, platform);
		}

		/// <summary>
		/// An impression is reported to the privilege manager, which tracks interstitial
		/// impressions.
		/// </summary>
		void InterstitialDidImpressionHandler(string platform, string placementKey, string placementId)
		{
			Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
			CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("game_reset", platform, placementId);
			EventLogger.Instance.LogInterstitialDidImpression("slide_car_replacement", placementKey, placementId, platform);
		}

		/// <summary>
		/// Logs the time the ad stayed open, truncated to whole seconds.
		/// </summary>
		void InterstitialDidDismissHandler(string platform, string placementKey, string placementId)
		{
			CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(placementId, platform, (int)(Time.realtimeSinceStartup - mInterstitialsStartTime));
		}

		/// <summary>
		/// Reverses the latest move and moves it to the redo list.
		/// </summary>
		void OnUndoButton()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			var step = Singleton<SCGamingManager>.Instance.MoveHistory.GetLatestUndoStep();
			if (step == null)
			{
				return;
			}

			// The step object is negated in place: a +2 move is undone with -2, and -2 is what
			// goes to the redo list.
			step.MoveValue *= -1;
			mGameArea.GetComponent<SCGameAreaLayout>().MoveSpecificCube(step);

			Singleton<SCGamingManager>.Instance.MoveHistory.RemoveLatestUndoStep();
			// The redo step keeps the negated value, so OnRedoButton's own negation restores the
			// original move.
			Singleton<SCGamingManager>.Instance.MoveHistory.AddRedoStep(step.CubeID, step.MoveAxis, step.MoveValue);

			EventLogger.Instance.LogEvent ("click_undo");

			GameSelectionInfo currentGame = Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter, currentGame.Stage, currentGame.Game);
			CarPuzzlesBehaviorEventsHelper.LogClickUndo(GameConstants.Game.sysavo.ToString(), gameIndex);
		}

		/// <summary>
		/// Mirror of OnUndoButton: a redo step of -2 is negated to +2, applied, and stored as +2 in
		/// the undo list.
		/// </summary>
		void OnRedoButton()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			var step = Singleton<SCGamingManager>.Instance.MoveHistory.GetLatestRedoStep();
			if (step == null)
			{
				return;
			}

			step.MoveValue *= -1;
			mGameArea.GetComponent<SCGameAreaLayout>().MoveSpecificCube(step);

			Singleton<SCGamingManager>.Instance.MoveHistory.RemoveLatestRedoStep();
			Singleton<SCGamingManager>.Instance.MoveHistory.AddUndoStep(step.CubeID, step.MoveAxis, step.MoveValue);

			EventLogger.Instance.LogEvent ("click_redo");

			GameSelectionInfo currentGame = Singleton<SCGamingManager>.Instance.currentGameInfo;
			int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGame.Chapter, currentGame.Stage, currentGame.Game);
			CarPuzzlesBehaviorEventsHelper.LogClickRedo(GameConstants.Game.sysavo.ToString(), gameIndex);
		}

		/// <summary>
		/// Returns to the slide-car home view and records a failure if the level was played.
		/// </summary>
		void OnHomeButton()
		{
			SysaVoSoundPlayer.Instance.PlayButtonClickSound();

			WindowManagerV2.CloseToView("SliderCarHomeView", (int)WindowLayerV2.Window);

			if (SCGamePlayInfos.DidGamePlayed(Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter,
				Singleton<SCGamingManager>.Instance.currentGameInfo.Stage,
				Singleton<SCGamingManager>.Instance.currentGameInfo.Game))
			{
				SCGamePlayInfos.RecordGameFailed(Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter,
					Singleton<SCGamingManager>.Instance.currentGameInfo.Stage,
					Singleton<SCGamingManager>.Instance.currentGameInfo.Game);
			}
		}

		/// <summary>
		/// Toggles the mNoTouch object; the default argument hides it.
		/// </summary>
		public void ActivateNoTouch(bool activated = false)
		{
			mNoTouch.SetActive(activated);
		}

		public void SkipSuccessAnimation()
		{
			Singleton<SCGamingManager>.Instance.SkipSuccessAnimation();
		}

		/// <summary>
		/// Only the press-scale effect and the sprite change; the Button component's interactable
		/// flag is not touched here.
		/// </summary>
		public void ActivateUndoButton(bool activated)
		{
			if (activated)
			{
				mUndoButton.GetComponent<SysaVoPressedScaleEffect> ().enabled = true;
				mUndoButton.GetComponentInChildren<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("gaming_button_undo", GameConstants.UI.SysaVoUI.ToString());
			}
			else
			{
				mUndoButton.GetComponent<SysaVoPressedScaleEffect>().enabled = false;
				mUndoButton.GetComponentInChildren<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("gaming_button_undo_disable", GameConstants.UI.SysaVoUI.ToString());
			}
		}

		public void ActivateRedoButton(bool activated)
		{
			if (activated)
			{
				mRedoButton.GetComponent<SysaVoPressedScaleEffect>().enabled = true;
				mRedoButton.GetComponentInChildren<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("gaming_button_redo", GameConstants.UI.SysaVoUI.ToString());
			}
			else
			{
				mRedoButton.GetComponent<SysaVoPressedScaleEffect>().enabled = false;
				mRedoButton.GetComponentInChildren<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("gaming_button_redo_disable", GameConstants.UI.SysaVoUI.ToString());
			}
		}



		/// <summary>
		/// 检查当前是否在享受看视频去广告
		/// </summary>
		public void CheckVideoRemoveAdsPrivilege()
		{
			// Hidden when the privilege manager says no float window should show; otherwise either
			// a countdown or the progress bar is shown.
			if (!Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldShowFloatPrivilegeWindow())
			{
				mVideoRemoveAdsButton.gameObject.SetActive(false);
			}
			else
			{
				mVideoRemoveAdsButton.gameObject.SetActive(true);

				// While ads are suppressed, the countdown replaces the bar.
				if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds())
				{
					mProgressBar.gameObject.SetActive(false);
					mCountDownText.gameObject.SetActive(true);

					long remainSeconds = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetAdPrivilegeLeftTimeSeconds();
					System.TimeSpan duration = System.TimeSpan.FromSeconds((double)remainSeconds);
					// Only the Minutes and Seconds components are shown, so 125 s reads 02:05 and
					// 3725 s also reads 02:05.
					mCountDownText.text = string.Format("{0:D2}:{1:D2}", duration.Minutes, duration.Seconds);
					mCountDownText.GetComponent<CountDownUtil>().StartCountDown(remainSeconds);
					// Removing before adding keeps at most one OnCountDown subscription however
					// often this runs.
					mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
					mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
				}
				else
				{
					mProgressBar.gameObject.SetActive(true);
					mCountDownText.gameObject.SetActive(false);
					// All segments start filled and are then emptied from the end: 0 impressions
					// empties all three, 1 keeps the first, 2 keeps two, 3 or more keeps all.
					mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
					mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
					mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);

					int videoImpressionCount = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetCurrentVideoAdsImpressionCount();
					if(videoImpressionCount < 1)
					{
						mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
						mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
						mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
					}
					else if(videoImpressionCount < 2)
					{
						mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
						mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
					}
					else if(videoImpressionCount < 3 )
					{
						mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
					}
				}
			}

			// Checked after the button update and regardless of which branch ran above.
			if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldPopPrivilegeAlert())
			{
				GameObject progressWindow = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window, false);
				var progressAlert = progressWindow.GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
				progressAlert.game = gameName;
			}
		}

		/// <summary>
		/// Starts the flash for the segment matching the new impression count.
		/// </summary>
		public void LightUpVideoTaskProgressBar(int videoImpressionCount)
		{
			StartCoroutine(LightUpProgressBarAnimation(videoImpressionCount));
		}

		/// <summary>
		/// Flashes the whole bar, then after 0.6 s marks the privilege as earned and starts the
		/// countdown.
		/// </summary>
		public void PlayCountdownBeginningAnimation()
		{
			StartCoroutine(FlashAllProgressBarAnimation());
			// The 0.6 s delay matches FlashAllProgressBarAnimation's three 0.2 s steps, so the
			// countdown starts once the text has faded in.
			MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
			{
				Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkAdPrivilegeQualified(gameName);

				long remainSeconds = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetAdPrivilegeLeftTimeSeconds();
				System.TimeSpan duration = System.TimeSpan.FromSeconds((double)remainSeconds);
				mCountDownText.text = string.Format("{0:D2}:{1:D2}", duration.Minutes, duration.Seconds);
				mCountDownText.GetComponent<CountDownUtil>().StartCountDown(remainSeconds);
				mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
				mCountDownText.GetComponent<CountDownUtil>().OnCountDown += OnCountDown;
			}, 0.6f);
		}

		IEnumerator LightUpProgressBarAnimation(int videoImpressionCount)
		{
			// Counts other than 1 to 3 fall back to the first segment.
			Image targetImage = mFirstProgressBar;

			// On the first impression the float button fades in from transparent over 0.1 s.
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
			else if(videoImpressionCount == 3)
			{
				targetImage = mEndProgressBar;
			}

			// The segment turns to the light-up color in 0.2 s, holds, then returns to the fill
			// color 0.4 s after the flash started.
			targetImage.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
			yield return new WaitForSeconds(0.4f);
			targetImage.DOColor(ColorUtil.HexToColor(ProgressBarFillColor), 0.2f);
		}

		IEnumerator FlashAllProgressBarAnimation()
		{
			mFirstProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
			mMiddleProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
			mEndProgressBar.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);

			yield return new WaitForSeconds(0.2f);

			// The countdown text is turned on fully transparent while the bars fade out, then
			// fades in 0.2 s later.
			mCountDownText.gameObject.SetActive(true);
			mCountDownText.DOFade(0, 0);
			mFirstProgressBar.DOFade(0, 0.2f);
			mMiddleProgressBar.DOFade(0, 0.2f);
			mEndProgressBar.DOFade(0, 0.2f);

			yield return new WaitForSeconds(0.2f);

			mCountDownText.DOFade(1, 0.2f);
		}

		/// <summary>
		/// Clicks are ignored while ads are suppressed; otherwise the privilege progress alert
		/// opens.
		/// </summary>
		void OnVideoRemoveAdsButtonClick()
		{
			if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds())
			{
				return;
			}

			GameObject progressWindow = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", (int)WindowLayerV2.Window, false);
			var progressAlert = progressWindow.GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
			progressAlert.game = gameName;
		}

		/// <summary>
		/// Ticks from CountDownUtil; updates the mm:ss text while ads are suppressed and fades the
		/// float button out when time runs out or the privilege has ended.
		/// </summary>
		void OnCountDown(long seconds)
		{
			if (Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds())
			{
				// Negative ticks are clamped to 0 so the text shows 00:00.
				seconds = System.Math.Max(0, seconds);
				System.TimeSpan duration = System.TimeSpan.FromSeconds((double)seconds);
				mCountDownText.text = string.Format("{0:D2}:{1:D2}", duration.Minutes, duration.Seconds);

				// At zero the fade and the unsubscribe wait 0.1 s, so 00:00 shows first.
				if (duration.Minutes <= 0 && duration.Seconds <= 0)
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
				// Once the privilege has ended the button fades at once and this handler
				// unsubscribes.
				mVideoRemoveAdsButton.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
				mCountDownText.GetComponent<CountDownUtil>().OnCountDown -= OnCountDown;
			}
		}
	}
}
