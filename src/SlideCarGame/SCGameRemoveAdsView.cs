/*
 * Non-opaque popup that offers removing ads for a game. It plays an appear animation on start, and
 * each button first plays the disappear animation, then closes the view and logs the choice with
 * the game string. The unlock path then also opens the membership view from the in-game position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
	public class SCGameRemoveAdsView : WindowViewController
	{
        [SerializeField] private Image m_Background;
        [SerializeField] private GameObject m_Container;
        [SerializeField] private Button m_UnlockButton;
        [SerializeField] private Button m_NoThanksButton;
        [SerializeField] private Button m_CloseButton;
        /// <summary>
        /// Game identifier sent with both the ok and the no_thanks log.
        /// </summary>
        public string game;
        public override bool IsOpaque()
        {
            return false;
        }
        void Start () 
		{
	        m_UnlockButton.onClick.AddListener(OnClickUnlockButton);
	        m_CloseButton.onClick.AddListener(OnClickCloseButton);
	        // No-thanks and close share one handler, so both log no_thanks.
	        m_NoThanksButton.onClick.AddListener(OnClickCloseButton);

	        AlertEffectPlayer.PlayAppearAnimation(m_Background, m_Container);
		}
        
        void OnClickUnlockButton()
        {
            AlertEffectPlayer.PlayDisappearAnimation(m_Background, m_Container, () =>
            {
                WindowManagerV2.CloseView();
	            CarPuzzlesBehaviorEventsHelper.LogClickNoAdsAlert(game, "ok");
	            MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game,
		            "click_no_ads_ok",
		            "buy_subscription_from_no_ads", sceneButtonTitle: "START (NO ADS)");
            });
	        
        }
	    
	    void OnClickCloseButton()
	    {
		    AlertEffectPlayer.PlayDisappearAnimation(m_Background, m_Container, () =>
		    {
			    CarPuzzlesBehaviorEventsHelper.LogClickNoAdsAlert(game, "no_thanks");
			    WindowManagerV2.CloseView();
		    });
	    }
	}
}
