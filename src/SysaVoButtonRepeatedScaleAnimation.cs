/*
 * Repeats a breathing scale animation on m_Content and pauses it while the button is held. Each
 * cycle waits preTime, grows to toScale in 0.2 s, dips to 94% of fromScale and settles back at
 * fromScale. It then waits postTime and loops forever. Pointer down kills the loop, and pointer up
 * or exit restarts it from scratch after 0.2 s. All pointer handlers do nothing when m_Content is
 * unset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class SysaVoButtonRepeatedScaleAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    Transform m_Content;
    [SerializeField]
    float preTime;
    [SerializeField]
    float postTime;

    Sequence btnAnimationSequence;

    [SerializeField]
    float animationCount = 1;
    [SerializeField]
    float fromScale = 1.0f;
    [SerializeField]
    float toScale = 1.2f;

    void Start()
    {
        PlayScaleAnimation();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Content == null)
        {
            return;
        }
        if (btnAnimationSequence != null)
        {
            // Kill(false) stops without jumping to the end, so the content keeps whatever scale it
            // had reached.
            btnAnimationSequence.Kill(false);
            btnAnimationSequence = null;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Content == null)
        {
            return;
        }
        // Up and exit can both fire for one press, and each starts its own delay.
        // PlayScaleAnimation kills any running sequence first, so only one loop survives.
        StartCoroutine(delayedPlayAnimation());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_Content == null)
        {
            return;
        }
        StartCoroutine(delayedPlayAnimation());
    }

    System.Collections.IEnumerator delayedPlayAnimation()
    {
        yield return new WaitForSeconds(0.2f);
        PlayScaleAnimation();
    }

    /// <summary>
    /// Plays the scale animation.
    /// </summary>
    void PlayScaleAnimation()
    {

        // Without this kill, two endless loops would fight over the same scale.
        if (btnAnimationSequence != null)
        {
            btnAnimationSequence.Kill();
        }

        btnAnimationSequence = DOTween.Sequence();

        btnAnimationSequence.AppendInterval(preTime);

        btnAnimationSequence.Append(m_Content.DOScale(toScale, 0.2f).SetEase(Ease.Linear));
        // For example, fromScale 1 undershoots to 0.94 before settling back at 1.
        btnAnimationSequence.Append(m_Content.DOScale(fromScale * 0.94f, 0.15f).SetEase(Ease.OutCubic));
        btnAnimationSequence.Append(m_Content.DOScale(fromScale, 0.07f).SetEase(Ease.Linear));
        btnAnimationSequence.AppendInterval(postTime);

        btnAnimationSequence.SetLoops(-1);
    }
}
