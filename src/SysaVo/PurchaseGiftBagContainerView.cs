/*
 * Shows one gift-bag offer. UpdateContainerInfo stores the model and the caller's purchase
 * callback, then RefreshUI writes the coin and hint bonuses and the dollar price and hooks the
 * button. A click plays the button sound and passes the stored model back to the callback; with no
 * callback it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SysaVo
{
    /// <summary>
    /// 购物商城 - 礼包窗口
    /// </summary>
    public class PurchaseGiftBagContainerView : MonoBehaviour
    {
        [SerializeField]
        private Text m_IncreaseCoinText;

        [SerializeField]
        private Text m_IncreaseHintText;

        [SerializeField]
        private Button m_PurchaseButton;

        /// <summary>
        /// Set only by UpdateContainerInfo and read by RefreshUI and the click handler, so a model
        /// must be supplied before the view is used.
        /// </summary>
        private PurchaseStoreItemModel m_PurchaseItemModel;
        private System.Action<PurchaseStoreItemModel> m_PurchaseClickAction;

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }

        public void UpdateContainerInfo(PurchaseStoreItemModel purchaseItem, System.Action<PurchaseStoreItemModel> purchaseAction)
        {
            m_PurchaseItemModel = purchaseItem;
            m_PurchaseClickAction = purchaseAction;
            RefreshUI();
        }

        private void RefreshUI()
        {
            m_IncreaseCoinText.text = "+" + m_PurchaseItemModel.CoinCount.ToString();
            m_IncreaseHintText.text = "+" + m_PurchaseItemModel.HintCount.ToString();
            m_PurchaseButton.GetComponentInChildren<Text>().text = "$ " + m_PurchaseItemModel.Price;
            m_PurchaseButton.onClick.AddListener(OnClickPurchase);
        }

        private void OnClickPurchase()
        {
            if (m_PurchaseClickAction != null)
            {
                Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
                m_PurchaseClickAction(m_PurchaseItemModel);
            }
        }
    }
}
