/*
 * Plays a staggered pop-in on each active item of the row, one coroutine per item. Each item is
 * hidden, waits its delay, then reappears squashed to about 0.59 height. It stretches to about 1.1
 * over 0.133 s and settles back to 1 over 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GameRowForwardScaleAnimation : GameSelectionItemAnimation
{
    LetMeOutGameSelectionRow m_Row;

    void Awake(){
        m_Row = GetComponent<LetMeOutGameSelectionRow>();
    }

    public override void PlayItemAnimation()
    {
        ShowInitEffect();
    }

    public void ShowInitEffect()
    {
        float delay = 0;
        for(int i = 0; i < m_Row.GameSelectionItems.Count; i++){
            if(i != 0){
                // The first item starts at once. After that the delay is (i+1)*2 frames at 60 fps,
                // so item 1 waits 4/60 ≈ 0.067 s and item 2 waits 6/60 = 0.1 s.
                delay = (i + 1) * 2 / 60f;
            }
            var item = m_Row.GameSelectionItems[i];
            StartCoroutine(_PlayRowInitEffect(item, delay));
        }
    }

    IEnumerator _PlayRowInitEffect(LetMeOutGameSelectionItem item, float delay)
    {
        // Items that are already inactive are left alone, so hidden slots do not flash into view.
        if(item.gameObject.activeSelf){
            var itemTransform = item.transform;
            item.gameObject.SetActive(false);
            yield return new WaitForSeconds(delay);
            item.gameObject.SetActive(true);
            itemTransform.localScale = new Vector2(1f, 0.58536583f);
            itemTransform.DOScaleY(1.097561f, 0.13333334f);
            yield return new WaitForSeconds(0.13333334f);
            itemTransform.DOScaleY(1f, 0.1f);
        }
    }
}
