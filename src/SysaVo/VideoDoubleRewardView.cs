/*
 * Shows a modal that offers to double a coin reward by watching a video ad. ShowVideoAddCoinsView
 * opens the view and fills its public fields. Start then shows "+N" and wires the two buttons.
 * Play hands the where tag and callbacks to the watch-video control. If the video succeeds, the
 * view animates out, closes its window, reports true to AddCoinsResult, and tells
 * TaskEventDispatcher a video was played. Close animates out and reports false. The reason strings
 * only feed the click log events.
 */
using System;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

namespace SysaVo
{
	public class VideoDoubleRewardView : MonoBehaviour
	{
		public static void ShowVideoAddCoinsView(int addCoins, Action<bool> addCoinsResult, VideoDoubleRewardView.VideoDidFinishResult finishResult, string where, string closeReason, string playReason)
		{
			// The fields below are set in the same call that creates the view, which is before
			// Unity runs Start, so Start sees AddCoins already filled in.
			GameObject viewObject = WindowManagerV2.ShowView("VideoDoubleRewardView", (int)WindowLayerV2.Window, false, true, true, 0);
			VideoDoubleRewardView view = viewObject.GetComponent<VideoDoubleRewardView>();
			view.AddCoins = addCoins;
			view.FinishResult = finishResult;
			view.AddCoinsResult = addCoinsResult;
			view.Where = where;
			view.CloseReason = closeReason;
			view.PlayReason = playReason;
		}

		private void Start()
		{
			// With AddCoins 40, the label reads "+40".
			this.m_CoinCountText.text = "+" + this.AddCoins;
			this.m_PlayButton.onClick.AddListener(this.OnClickPlayButton);
			this.m_CloseButton.onClick.AddListener(this.OnClickCloseButton);
			AlertEffectPlayer.PlayAppearAnimation(this.m_Bg, this.m_Container);
		}

		private void OnClickPlayButton()
		{
			// The click sound plays only when no video ad is already running.
			if (!this.m_WatchVideoControl.DuringVideoAds())
			{
				Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
			}
			this.m_WatchVideoControl.where = this.Where;
			// Both callbacks are attached before WatchVideo, so the result and the finish report
			// come back to this view.
			this.m_WatchVideoControl.WatchVideoCallback = this.watchVideoResult;
			this.m_WatchVideoControl.VideoDidFinishCallback = this.LogVideoDidFinish;
			this.m_WatchVideoControl.WatchVideo();
			Singleton<EventLogger>.Instance.LogEvent("click_task_reward_double_page", "action", this.PlayReason, null);
			CarPuzzlesBehaviorEventsHelper.LogClickDoubleRwardPage("double_reward");
		}

		private void OnClickCloseButton()
		{
			// AddCoinsResult(false) is invoked only once the disappear animation finishes, while
			// the log calls below run right away on the click.
			AlertEffectPlayer.PlayDisappearAnimation(this.m_Bg, this.m_Container, delegate()
			{
				// The delegate is read into a local before the window closes, and the local is
				// what gets called afterward.
				Action<bool> addCoinsResult = this.AddCoinsResult;
				WindowManagerV2.CloseView((int)WindowLayerV2.Window);
				if (addCoinsResult != null)
				{
					addCoinsResult(false);
				}
			});
			Singleton<EventLogger>.Instance.LogEvent("click_task_reward_double_page", "action", this.CloseReason, null);
			CarPuzzlesBehaviorEventsHelper.LogClickDoubleRwardPage("close");
		}

		private void watchVideoResult(bool success)
		{
			// On failure nothing happens, so the view stays open and the player can press play
			// again or close it.
			if (success)
			{
				AlertEffectPlayer.PlayDisappearAnimation(this.m_Bg, this.m_Container, delegate()
				{
					Action<bool> addCoinsResult = this.AddCoinsResult;
					WindowManagerV2.CloseView((int)WindowLayerV2.Window);
					if (addCoinsResult != null)
					{
						addCoinsResult(true);
					}
				});
				// Only a successful video counts toward task events.
				TaskEventDispatcher.DidPlayVideo();
			}
		}

		/// <summary>
		/// Passes the ad platform, placement id and reward flag on to FinishResult, if one was
		/// supplied.
		/// </summary>
		private void LogVideoDidFinish(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward)
		{
			if (this.FinishResult != null)
			{
				this.FinishResult(platform, placementId, hasReward);
			}
		}

		/// <summary>
		/// Hidden from the inspector because ShowVideoAddCoinsView sets it in code.
		/// </summary>
		[HideInInspector]
		public int AddCoins;

		[SerializeField]
		private Image m_Bg;

		[SerializeField]
		private GameObject m_Container;

		[SerializeField]
		private Text m_CoinCountText;

		[SerializeField]
		private Button m_PlayButton;

		[SerializeField]
		private Button m_CloseButton;

		[SerializeField]
		private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

		/// <summary>
		/// Gets true once a video succeeds, or false on close, each after the window closes.
		/// </summary>
		public Action<bool> AddCoinsResult;

		/// <summary>
		/// Optional; called every time the video control reports that a video finished.
		/// </summary>
		public VideoDoubleRewardView.VideoDidFinishResult FinishResult;

		/// <summary>
		/// Handed to the watch-video control as its where value.
		/// </summary>
		public string Where;

		/// <summary>
		/// Logged as the action when the close button is clicked.
		/// </summary>
		public string CloseReason;

		/// <summary>
		/// Logged as the action when the play button is clicked.
		/// </summary>
		public string PlayReason;

		public delegate void VideoDidFinishResult(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward);
	}
}
