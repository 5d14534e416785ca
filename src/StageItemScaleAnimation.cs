/*
 * Gives the stage container a spring-like entrance. It sets the Y scale to about 0.57, stretches
 * to about 1.06 over 1/7.5 s (about 0.133 s), then settles to 1 over 0.1 s once the coroutine wait
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class StageItemScaleAnimation : GameSelectionItemAnimation
{
    [SerializeField] private GameObject m_StageItemContainer;

    public override void PlayItemAnimation()
    {
        StartCoroutine(PlayRowSpringEffect());
    }

    IEnumerator PlayRowSpringEffect()
    {
        m_StageItemContainer.transform.localScale = new Vector3(1f, 0.5714286f, 1f);
        m_StageItemContainer.transform.DOScaleY(1.0612245f, 1 / 7.5f);
        yield return new WaitForSeconds(1 / 7.5f);
        m_StageItemContainer.transform.DOScaleY(1f, 1 / 10f);
    }    
}
