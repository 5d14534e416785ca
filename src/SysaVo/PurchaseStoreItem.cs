/*
 * Shows one store product row and forwards clicks on it. UpdateStoreItemInfo stores the model and
 * the callback and refreshes the coin count, hint count and price. It also picks which button
 * container is visible: coin-priced items show the purchase button and video items show the video
 * button. Both buttons, hooked once in Start, call the same handler, which plays the click sound
 * and passes the model to the callback if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using PurchaseType = SlideCarGame.PurchaseType;

namespace SysaVo
{
    /// <summary>
    /// 商城列表内的一个商品
    /// </summary>
    public class PurchaseStoreItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_CoinCountText;

        [SerializeField]
        private Image m_CoinCountImage;

        [SerializeField]
        private Text m_HintCountText;

        [SerializeField]
        private Button m_PurchaseButton;

        [SerializeField]
        private GameObject m_PurchaseBtnContainer;

        [SerializeField]
        private Button m_VideoButton;

        [SerializeField]
        private GameObject m_VideoBtnContainer;

        private PurchaseStoreItemModel m_PurchaseItemModel;

        private System.Action<PurchaseStoreItemModel> m_PurchaseAction;

        // Use this for initialization
        private void Start()
        {
            // Listeners are added only here, so a reused row that is refreshed many times still
            // has one listener per button.
            m_PurchaseButton.onClick.AddListener(OnClickPurchaseButton);
            m_VideoButton.onClick.AddListener(OnClickPurchaseButton);
        }

        // Update is called once per frame
        private void Update()
        {

        }

        private void OnClickPurchaseButton()
        {
            if (m_PurchaseAction != null)
            {
                Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
                m_PurchaseAction(m_PurchaseItemModel);
            }
        }

        public void UpdateStoreItemInfo(PurchaseStoreItemModel itemModel, System.Action<PurchaseStoreItemModel> purchaseAction)
        {
            m_PurchaseItemModel = itemModel;
            m_PurchaseAction = purchaseAction;
            RefreshItem();
        }

        private void RefreshItem()
        {
            m_CoinCountText.text = "+" + m_PurchaseItemModel.CoinCount.ToString();
            // Hint text is written only for positive counts; a count of 3 shows "X3".
            if (m_PurchaseItemModel.HintCount > 0)
            {
                m_HintCountText.text = "X" + m_PurchaseItemModel.HintCount;
            }
            m_PurchaseBtnContainer.SetActive(m_PurchaseItemModel.RevenueType == PurchaseType.Coin);
            m_VideoBtnContainer.gameObject.SetActive(m_PurchaseItemModel.RevenueType == PurchaseType.Video);
            // GetComponentInChildren(true) also finds an inactive Text, so the price is set even
            // for video items whose purchase container was just hidden.
            m_PurchaseButton.GetComponentInChildren<Text>(true).text =  "$ " + m_PurchaseItemModel.Price;
        }
    }
}
