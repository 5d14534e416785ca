/*
 * Plays the enter and exit animations of an alert: a background Image fades while the content
 * either scales up from zero or drops in from above the screen and falls out below it. The public
 * Play* methods on the AlertEffectHolder singleton only start the matching coroutine, so the timed
 * steps run on that component. Target positions come from the root RectTransform's height and the
 * content's own height, so the alert settles at a set fraction of the screen from the top.
 * AlertEffectPlayer.temTopOffsetRatio is shared static state that the scale-in animation reads and
 * then sets back to 0.3.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class AlertEffectPlayer {

	/// <summary>
	/// Fraction of the root height left above the alert by ScaleAppearAnimation; a custom value
	/// must be set just before that call, because the call restores 0.3.
	/// </summary>
	public static float temTopOffsetRatio = 0.3f;
    public static Action<Image,GameObject> PlayAppearAnimation;
	public static Action<Image,GameObject,Action> PlayDisappearAnimation;

	public static void ResetTopOffsetRatio()
	{
		temTopOffsetRatio = 0.3f;
	}
}

public class AlertEffectHolder : MonoSingleton<AlertEffectHolder> {
    public void PlayScaleAppearAnimation(UnityEngine.UI.Image bg,GameObject content)
    {
		StartCoroutine(ScaleAppearAnimation(bg,content));
    }

	public void PlayScaleDisappearAnimation(UnityEngine.UI.Image bg, GameObject content,Action complete)
	{
		StartCoroutine(ScaleDisappearAnimation(bg, content,complete));
	}

	public void PlayFallDownAppearAnimation(UnityEngine.UI.Image bg, GameObject content)
	{
		StartCoroutine(PlayMoveAppearAnimation(bg, content));
	}

	public void PlayFallDownDisappearAnimation(UnityEngine.UI.Image bg, GameObject content, Action complete)
	{
		StartCoroutine(PlayMoveDisappearAnimation(bg, content,complete));
	}

	public IEnumerator ScaleAppearAnimation(Image bg,GameObject content)
	{
        float originAlpha= bg.color.a;
        bg.color = new Color(bg.color.r,bg.color.g,bg.color.b,0);
        content.transform.localScale = new Vector2(0, 0);
        float screenHeight = content.transform.root.GetComponent<RectTransform>().sizeDelta.y;
		float alertHeight = content.GetComponent<RectTransform>().sizeDelta.y;
		float alertTopOffset = screenHeight * AlertEffectPlayer.temTopOffsetRatio;
		float alertBottomOffset = screenHeight - alertTopOffset - alertHeight;
		// With screenHeight 1920, ratio 0.3 and alertHeight 400: top 576, bottom 944, end y (944 -
		// 576) * 0.5 = 184, which for a centre-anchored, centre-pivoted alert leaves 576 above it.
		float alertEndPositionY = (alertBottomOffset - alertTopOffset) * 0.5f;
		content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, alertEndPositionY);
		// Alpha, scale and position are set first; the fade and scale tweens start one frame
		// later.
		yield return null;
		bg.DOFade(originAlpha, 0.23333333f);
        content.transform.DOScale(1f, 0.23333333f).SetEase(Ease.OutBack);

		// The ratio is reset as soon as the tweens start, so a custom ratio affects only a single
		// appear.
		AlertEffectPlayer.ResetTopOffsetRatio();

    }

	public IEnumerator ScaleDisappearAnimation(Image bg, GameObject content,Action complete)
	{
        bg.DOFade(0, 0.23333333f);
        content.transform.DOScale(0, 0.23333333f).SetEase(Ease.InBack);

        // Waiting the tween length means complete runs once both tweens have had time to end.
        yield return new WaitForSeconds(0.23333333f);
		if (complete != null)
			complete();
    }

	public IEnumerator PlayMoveAppearAnimation(Image bg, GameObject content)
	{
		//出现的最大位移
		float maxPositionOffset = 150;

		// Same layout as the scale version but with a fixed 0.251 ratio; temTopOffsetRatio is
		// neither read nor reset here.
		float topOffsetRadio = 0.251f;
		float screenHeight = content.transform.root.GetComponent<RectTransform>().sizeDelta.y;
		float alertHeight = content.GetComponent<RectTransform>().sizeDelta.y;
		float alertTopOffset = screenHeight * topOffsetRadio;
		float alertBottomOffset = screenHeight - alertTopOffset - alertHeight;
		float alertEndPositionY = (alertBottomOffset - alertTopOffset) * 0.5f;



		float originAlpha = bg.color.a;
		// Puts the content's bottom edge at the top of the screen for a centre pivot: a 1920-high
		// screen and a 400-high alert give 1160.
		float originPosition = screenHeight / 2 + content.GetComponent<RectTransform>().sizeDelta.y / 2;
		content.GetComponent<RectTransform>().localPosition = new Vector2(0, originPosition);
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0);
		bg.DOFade(originAlpha, 0.23333333f);

		yield return new WaitForSeconds(0.01f);

		// Drops 150 past the target in 0.1 s, and the next step rises back to it; with the
		// 1920/400 example the target 278.08 is first overshot to 128.08.
		content.transform.DOLocalMoveY(alertEndPositionY - maxPositionOffset, 0.1f).SetEase(Ease.OutQuart);

		yield return new WaitForSeconds(0.1f);
		content.transform.DOLocalMoveY(alertEndPositionY, 0.1f).SetEase(Ease.OutQuart);
	}

	public IEnumerator PlayMoveDisappearAnimation(Image bg, GameObject content, Action complete)
	{
		float screenHeight = content.transform.root.GetComponent<RectTransform>().sizeDelta.y;

		// The final centre puts the content's top edge 50 units below the bottom of the screen:
		// 1920/400 gives -1210.
		float finalPosition =  - screenHeight / 2 - content.GetComponent<RectTransform>().sizeDelta.y / 2 -50;
		bg.DOFade(0, 0.23333333f);
		// Lifts the content 160 units relative to its current y before it falls.
		content.transform.DOLocalMoveY(160, 0.06f).SetRelative(true).SetEase(Ease.OutQuart);
		yield return new WaitForSeconds(0.06f);

		content.transform.DOLocalMoveY(finalPosition, 0.1f).SetEase(Ease.InSine);
		yield return new WaitForSeconds(0.1f);

		// complete runs about 0.16 s after the start, while the 0.233 s background fade can still
		// be running.
		if (complete != null)
			complete();
	}



}
