/*
 * Rating prompt: Start plays the appear animation, routes thumb clicks to a fresh
 * LetMeOutRateManager and stores HaveClickRatePage as 1 once shown. Closing plays the disappear
 * animation before the window closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SysaVoLikeUsAlert : MonoBehaviour
{

	[SerializeField] private Button thumbUpBtn;
	[SerializeField] private Button thumbDownBtn;
	[SerializeField] private Button closeBtn;
	[SerializeField] private Image bg;
	private LetMeOutRateManager rateManager;
	
	void Start () {
		rateManager = new LetMeOutRateManager();

		AlertEffectPlayer.PlayAppearAnimation(bg, closeBtn.transform.parent.gameObject);
		thumbUpBtn.onClick.AddListener(rateManager.DidThumbUp);
		thumbDownBtn.onClick.AddListener(rateManager.DidThumbDown);
		closeBtn.onClick.AddListener(onClickExit);

		PlayerPrefs.SetInt("HaveClickRatePage", 1);
		PlayerPrefs.Save();
	}

	public void onClickExit()
	{
		// Logging happens at once; the window closes only when the disappear animation completes.
		AlertEffectPlayer.PlayDisappearAnimation(bg, closeBtn.transform.parent.gameObject, () =>{
			WindowManagerV2.CloseView();
		});
		CarPuzzlesBehaviorEventsHelper.LogClickRatepage("close");
		Singleton<EventLogger>.Instance.LogEvent("click_rate_page", "action", "close");
	}
}
