/*
 * DOTween coroutines that slide an alert's content in from above and out below while fading its
 * background. They animate only when run with StartCoroutine, since each one waits between steps.
 */
using DG.Tweening;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine;

public class SysaVoAlertEffect : MonoBehaviour
{
    public static IEnumerator PlayMoveAppearAnimation(Image bg, GameObject content)
    {
        float originAlpha = bg.color.a;
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0);
        // Integer halving of the screen height, plus half the content height, places the content
        // just above the top; for example, 1920 and 600 give 960 + 300 = 1260.
        float originPosition = Screen.height / 2 + content.GetComponent<RectTransform>().sizeDelta.y / 2;

        content.GetComponent<RectTransform>().localPosition = new Vector2(0, originPosition);
        yield return new WaitForSeconds(0.01f);
        // The fade takes about 0.233 s, so it outlasts the 0.2 s drop to -125 and rebound to 35.
        bg.DOFade(originAlpha, 0.35f * 2 / 3);
        content.transform.DOLocalMoveY(-125, 0.1f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(0.1f);
        content.transform.DOLocalMoveY(35, 0.1f).SetEase(Ease.OutQuart);
    }

    public static IEnumerator PlayMoveDisappearAnimation(Image bg, GameObject content, Action complete)
    {
        bg.DOFade(0, 0.35f * 2 / 3);
        content.transform.DOLocalMoveY(195, 0.06f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(0.06f);
        // For example, 1920 and 600 give -960 - 300 - 50 = -1310, below the bottom edge.
        float finalPosition = -Screen.height / 2 - content.GetComponent<RectTransform>().sizeDelta.y / 2 - 50;
        content.transform.DOLocalMoveY(finalPosition, 0.1f).SetEase(Ease.InSine);
        // The callback is invoked as soon as the final move starts, without waiting for it to
        // finish.
        if (complete != null)
            complete();
    }

}
