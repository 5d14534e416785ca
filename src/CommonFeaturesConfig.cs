using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class CommonFeaturesConfig : MonoBehaviour
{
    [SerializeField] private GameObject m_CoinIconPrefab;

    protected abstract ICommonSoundPlayer CommonSoundPlayer();
    protected abstract void CoinIconClickAction(string fromInfo);
    protected abstract void GotoMembershipViewActionAtChapterUnlock(string gameName);
    protected abstract void GotoStoreViewActionAtChapterUnlock(string gameName);
    protected abstract void GotoMembershipViewActionAtStageUnlock(string gameName);
    protected abstract void GotoStoreViewActionAtStageUnlock(string gameName);
    
    protected abstract void PlayGameAlertAppearEffect(Image image, GameObject ob);
    protected abstract void PlayGameAlertDisappearEffect(Image image, GameObject ob, Action complete);
    
    protected virtual void Start()
    {
        InstanceHolder.CommonSoundPlayer = CommonSoundPlayer();
        CoinIconView.CoinIconClickAction = CoinIconClickAction;
        CoinIconView.CoinIconViewPrefab = m_CoinIconPrefab;
        LetMeOutStageSelectionView.GotoMembershipViewAction = GotoMembershipViewActionAtChapterUnlock;
        LetMeOutStageSelectionView.GotoStoreViewAction = GotoStoreViewActionAtChapterUnlock;
        LetMeOutStageLockPopupView.GotoMembershipViewAction = GotoMembershipViewActionAtStageUnlock;
        LetMeOutStageLockPopupView.GotoStoreViewAction = GotoStoreViewActionAtStageUnlock;
        AlertEffectPlayer.PlayAppearAnimation = PlayGameAlertAppearEffect;
        AlertEffectPlayer.PlayDisappearAnimation = PlayGameAlertDisappearEffect;
    }
}
