/*
 * Shows a popup telling the player a puzzle game is locked until a given level, with three ways
 * out: close, membership, or paying coins. Start instantiates the alert prefab under this window,
 * hands it the three handlers, finds the "bg" image and plays the appear animation. SetLockedStage
 * can arrive before or after Start, and both call mFillMsg so the text gets filled once the alert
 * exists. Each handler plays the disappear animation before closing the window layer, but logs the
 * click at once without waiting for it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameLockPopupView : WindowViewController {

    [SerializeField] private GameObject m_LockViewPrefab;
    LetMeOutGameLockedAlert lockedAlert;
    Image m_Bg;

    private int lockedStage;
    private UserCoinManager.GameTypeForCoin m_GameType;

    public override bool IsOpaque() {
        return false;
    }

    /// <summary>
    /// If Start has not run yet, lockedAlert is still null and mFillMsg does nothing, so Start
    /// fills the text later with these values.
    /// </summary>
    public void SetLockedStage(int stage, UserCoinManager.GameTypeForCoin gameType) {
        lockedStage = stage;
        m_GameType = gameType;
        mFillMsg();
    }

    void Start() {
        lockedAlert = Instantiate(m_LockViewPrefab, transform).GetComponent<LetMeOutGameLockedAlert>();
        lockedAlert.transform.localPosition = Vector3.zero;
        // The order matches the alert's parameters: close, membership, then coin unlock, which
        // receives the price.
        lockedAlert.BindActions(
            mCloseView,
            mUnlockVIP,
            UnlockGameByCoin
        );
        m_Bg = transform.Find("bg").GetComponent<Image>();
        
        mFillMsg();
        
        AlertEffectPlayer.PlayAppearAnimation.Invoke(m_Bg, lockedAlert.gameObject);
        CoinIconView.PlaceCoinIconInView(transform ,"click_home_page_add_coins");
    }
    void mFillMsg() {
        if(lockedAlert != null)
        {
            // With lockedStage 30 the text reads "...pass Lv 30 to unlock it", with the level in a
            // larger rich-text size tag. The show event is logged on every fill.
            lockedAlert.FillAlert(string.Format("To challenge the new puzzle, you need to pass <size=78>Lv {0}</size> to unlock it", lockedStage), m_GameType, LetMeOutGameLockedAlertType.GameLocked);
            Singleton<EventLogger>.Instance.LogEvent("show_unlock_game_page", "from", string.Format("click_{0}", m_GameType.ToGameName()));
        }
    }

    void mCloseView(){
        AlertEffectPlayer.PlayDisappearAnimation.Invoke(m_Bg, lockedAlert.gameObject, ()=>{
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        });

        CarPuzzlesBehaviorEventsHelper.LogClickUnlockGamePage("close", m_GameType.ToGameName());
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_game_page", "action", string.Format("{0}_close", m_GameType.ToGameName()));
    }
    void mUnlockVIP() {
        AlertEffectPlayer.PlayDisappearAnimation.Invoke(m_Bg, lockedAlert.gameObject, ()=>{
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            // This runs inside the disappear callback, so the membership view opens only after
            // this popup has closed.
            MemberShipView.ShowMemberShipView(
                            MemberShipView.MembershipShowPosition.in_game,
                            "unlock_game_page",
                            "buy_subscription_from_unlock_game",
                            m_GameType.ToGameName(),
                            true,
                            null,
                            10);
        });

        CarPuzzlesBehaviorEventsHelper.LogClickUnlockGamePage("unlock_vip", m_GameType.ToGameName());
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_game_page", "action", string.Format("{0}_unlock_for_free", m_GameType.ToGameName()));
    }
    void UnlockGameByCoin(int price) {
        // With enough coins, the price is charged, the unlock is persisted and announced through
        // GamesLockManager, and the popup closes; the game type becomes a game serial by a plain
        // enum cast. Otherwise the popup closes and the coin shop opens, and the result is logged
        // with price 0.
        if (InstanceHolder.CoinManager.Coins >= price) { 
            InstanceHolder.CoinManager.DecreaseCoins(price);
            GamesLockManager.Instance.MarkGameUnlockedByCoins((LetMeOutGameSerial)m_GameType);
            
            AlertEffectPlayer.PlayDisappearAnimation.Invoke(m_Bg, lockedAlert.gameObject, ()=>{
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            });
            CarPuzzlesBehaviorEventsHelper.LogUnlockGamePageResultByCoins(m_GameType.ToGameName(), "success", price);
            Singleton<EventLogger>.Instance.LogEvent("unlock_game_result_by_coins", "result", string.Format("{0}_{1}", m_GameType.ToGameName(), price));
        } else {

            AlertEffectPlayer.PlayDisappearAnimation.Invoke(m_Bg, lockedAlert.gameObject, ()=>{
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                SysaVo.PurchaseStoreView.ShowShopView(string.Format("click_unlock_{0}_by_coins", m_GameType.ToGameName()), false);
            });
            CarPuzzlesBehaviorEventsHelper.LogUnlockGamePageResultByCoins(m_GameType.ToGameName(), "no_enough_coins", 0);
            Singleton<EventLogger>.Instance.LogEvent("unlock_game_result_by_coins", "result", string.Format("{0}_no_enough_coins", m_GameType.ToGameName()));
        }
        // The click itself is logged in both branches, after the result event.
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockGamePage("click_coins", m_GameType.ToGameName());
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_game_page", "action", string.Format("{0}_coins", m_GameType.ToGameName()));
    }
}
