/*
 * Slides the stage container in from off-screen on the left. It passes x = 130 over 0.15 s with an
 * ease-out, then settles at x = 0 over 0.1 s. The RectTransform is cached in Awake, so Awake must
 * run before PlayItemAnimation is called.
 */
using UnityEngine;
using DG.Tweening;

public class StageItemTranslationAnimation : GameSelectionItemAnimation
{
    [SerializeField] private GameObject m_StageItemContainer;

    RectTransform m_StageItemRectTransform;

    void Awake()
    {
        m_StageItemRectTransform = m_StageItemContainer.GetComponent<RectTransform>();
    }

    public override void PlayItemAnimation()
    {
        PlayRowMoveEffect();
    }

    void PlayRowMoveEffect()
    {
        Vector3 pos = m_StageItemContainer.transform.localPosition;
        // Uses the root RectTransform's width, so starting at minus that width puts the container
        // one full screen-width to the left, whatever the layout size.
        float width = m_StageItemRectTransform.root.GetComponent<RectTransform>().sizeDelta.x;
        m_StageItemContainer.transform.localPosition = new Vector3(-width, pos.y, pos.z);

        var mySequence = DOTween.Sequence();
        mySequence.Append(m_StageItemContainer.transform.DOLocalMoveX( 130, 0.15f).SetEase(Ease.OutQuart));
        mySequence.Append(m_StageItemContainer.transform.DOLocalMoveX( 0, 0.1f).SetEase(Ease.Linear));
    }

}
