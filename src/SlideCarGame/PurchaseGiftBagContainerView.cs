/*
 * Shows one gift bag offer. UpdateContainerInfo stores the item model and the click callback, then
 * RefreshUI writes the coin and hint amounts, each prefixed with "+", and the price, prefixed with
 * "$ ", onto the serialized labels. A click on the purchase button plays the shared click sound
 * and hands the stored model back to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
	public class PurchaseGiftBagContainerView : MonoBehaviour
	{
        [SerializeField]
        Text m_IncreaseCoinText;
        [SerializeField]
        Text m_IncreaseHintText;
        [SerializeField]
        Button m_PurchaseButton;

        PurchaseStoreItemModel m_PurchaseItemModel;
        System.Action<PurchaseStoreItemModel> m_PurchaseClickAction;

        void Start()
        {
            
        }

        void Update()
        {
            
        }

        public void UpdateContainerInfo(PurchaseStoreItemModel purchaseItem, System.Action<PurchaseStoreItemModel> purchaseAction) {
            m_PurchaseItemModel = purchaseItem;
            m_PurchaseClickAction = purchaseAction;
            RefreshUI();
        }

        void RefreshUI() {
            m_IncreaseCoinText.text = "+" + m_PurchaseItemModel.CoinCount.ToString();
            m_IncreaseHintText.text = "+" + m_PurchaseItemModel.HintCount.ToString();
            m_PurchaseButton.GetComponentInChildren<Text>().text = "$ " + m_PurchaseItemModel.Price;
            m_PurchaseButton.onClick.AddListener(OnClickPurchase);
        }

        void OnClickPurchase() {
            // Without a callback a click does nothing, not even the click sound.
            if(m_PurchaseClickAction != null) {
                Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
                m_PurchaseClickAction(m_PurchaseItemModel);
            }
        }
    }
}
