using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Makes a row's items pop in along a diagonal wave. The delay is measured from the first item of
/// the first visible row. Each item is hidden for its delay, then scales from zero up to 1.08 and
/// back to 1 over 0.08 s.
/// </summary>
public class GameRowSlantScaleAnimation : GameSelectionItemAnimation
{
    LetMeOutGameSelectionRow m_Row;

    void Awake()
    {
        m_Row = GetComponent<LetMeOutGameSelectionRow>();
    }

    public override void PlayItemAnimation()
    {
        // Without a first visible row there is no reference index, so nothing animates.
        if(m_Row == null || m_Row.FirstVisibleRowAfterViewAppear == null){
            return;
        }
        var firstItemGlobalIndex = m_Row.FirstVisibleRowAfterViewAppear.GameSelectionItems[0].GlobalIndex;
        var count = m_Row.GameSelectionItems.Count;

        float delay = 0.0f;
        for(int i = 0; i < count; i++){
            var item = m_Row.GameSelectionItems[i];
            var globalIndex = item.GlobalIndex;
            var dif = globalIndex - firstItemGlobalIndex;
            var column = dif % count;
            var row = dif / count;
            // Column plus row puts cells on the same anti-diagonal on the same delay. Example:
            // with 4 items per row and a reference index of 8, item 13 gives dif 5, column 1, row
            // 1, index 2, delay 0.08 s.
            var index = column + row;
            delay = 0.04f * index;
            StartCoroutine(PlayItemAppearAnimation(item, delay));
        }
    }

    IEnumerator PlayItemAppearAnimation(LetMeOutGameSelectionItem item, float delay)
    {
        // Inactive items are skipped so they stay hidden.
        if(!item.gameObject.activeSelf){
            yield break;
        }
        item.gameObject.SetActive(false);
        yield return new WaitForSeconds(delay);
        item.gameObject.SetActive(true);
        item.transform.localScale = Vector3.zero;

        var mySequence = DOTween.Sequence();
        mySequence.Append(item.transform.DOScale(Vector3.one * 1.08f, 0.06f).SetEase(Ease.Linear));
        mySequence.Append(item.transform.DOScale(Vector3.one, 0.02f).SetEase(Ease.Linear));
    }
}
