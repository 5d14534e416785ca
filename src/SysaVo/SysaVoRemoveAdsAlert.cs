/*
 * Shows a non-opaque remove-ads prompt. Start wires the unlock, no-thanks and close buttons and
 * plays the appear animation. Each button first plays the disappear animation, and only when that
 * finishes does it close the top view of the window layer and log the choice under the game name.
 * The unlock path then opens the membership view in the same window layer, so the subscription
 * offer follows the alert.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SysaVo
{
    public class SysaVoRemoveAdsAlert : WindowViewController
    {
        [SerializeField]
        private Image m_Background;
        [SerializeField]
        private GameObject m_Container;
        [SerializeField]
        private Button m_UnlockButton;
        [SerializeField]
        private Button m_NoThanksButton;
        [SerializeField]
        private Button m_CloseButton;
        /// <summary>
        /// Sent with each logged click to tag which game the prompt came from.
        /// </summary>
        public string game;
        public override bool IsOpaque()
        {
            return false;
        }
        void Start()
        {
            m_UnlockButton.onClick.AddListener(OnClickUnlockButton);
            m_CloseButton.onClick.AddListener(OnClickCloseButton);
            // No-thanks and the close icon share one handler, so both log "no_thanks".
            m_NoThanksButton.onClick.AddListener(OnClickCloseButton);
            AlertEffectPlayer.PlayAppearAnimation(m_Background, m_Container);
        }
        private void OnClickUnlockButton()
        {
            AlertEffectPlayer.PlayDisappearAnimation(m_Background, m_Container, delegate
            {
                // The alert is closed before the membership view opens, so the two windows do not
                // stack.
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                CarPuzzlesBehaviorEventsHelper.LogClickNoAdsAlert(game, "ok");
                MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game,
                        "click_no_ads_ok",
                        "buy_subscription_from_no_ads", null,
                        true, "START (NO ADS)",
                        (int)WindowLayerV2.Window);
            });
        }
        private void OnClickCloseButton()
        {
            AlertEffectPlayer.PlayDisappearAnimation(m_Background, m_Container, delegate
            {
                CarPuzzlesBehaviorEventsHelper.LogClickNoAdsAlert(game, "no_thanks");
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            });
        }
    }
}
