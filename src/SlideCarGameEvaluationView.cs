/*
 * Shows the rate prompt with an appear animation, passes thumbs-up and thumbs-down clicks to a
 * LetMeOutRateManager it creates, and closes itself from the close button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controller for Evaluate window.
/// </summary>
public class SlideCarGameEvaluationView : MonoBehaviour
{
    [SerializeField]
    private Button thumbUpBtn;
    [SerializeField]
    private Button thumbDownBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Image bg;

    private LetMeOutRateManager rateManager;

    void Start()
    {
        rateManager = new LetMeOutRateManager();
        AlertEffectPlayer.PlayAppearAnimation(bg, closeBtn.transform.parent.gameObject);
        thumbUpBtn.onClick.AddListener(rateManager.DidThumbUp);
        thumbDownBtn.onClick.AddListener(rateManager.DidThumbDown);
        closeBtn.onClick.AddListener(onClickExit);

        // Records that the rate page has been shown, and saves at once so the record persists.
        PlayerPrefs.SetInt("HaveClickRatePage", 1);
        PlayerPrefs.Save();
    }

    public void onClickExit()
    {
        // The window closes only after the disappear animation finishes, but the close is logged
        // right away.
        AlertEffectPlayer.PlayDisappearAnimation(bg, closeBtn.transform.parent.gameObject, () => {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        });

        CarPuzzlesBehaviorEventsHelper.LogClickRatepage("close");
        Singleton<EventLogger>.Instance.LogEvent("click_rate_page", "action", "close");
    }
}
