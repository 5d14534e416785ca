/*
 * Displays one coin shop entry, either a paid pack or a free video reward. UpdateStoreItemInfo
 * stores the model and the callback and refreshes the labels, and the model's RevenueType decides
 * which of the two buttons is visible. Both buttons report a click by passing the stored model to
 * the same callback, which tells the two kinds apart by RevenueType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
	public class PurchaseStoreItem : MonoBehaviour
	{

        [SerializeField]
        Text m_CoinCountText;
        [SerializeField]
        Image m_CoinCountImage;
        [SerializeField]
        Text m_HintCountText;
        [SerializeField]
        Button m_PurchaseButton;
        [SerializeField]
        Button m_VideoButton;

        PurchaseStoreItemModel m_PurchaseItemModel;
        System.Action<PurchaseStoreItemModel> m_PurchaseAction;

        void Start()
        {
            m_PurchaseButton.onClick.AddListener(OnClickPurchaseButton);
            m_VideoButton.onClick.AddListener(OnClickPurchaseButton);
        }

        void Update()
        {
            
        }

        void OnClickPurchaseButton() {
            if(m_PurchaseAction != null) {
                Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
                m_PurchaseAction(m_PurchaseItemModel);
            }
        }

        public void UpdateStoreItemInfo(PurchaseStoreItemModel itemModel, System.Action<PurchaseStoreItemModel> purchaseAction) {
            m_PurchaseItemModel = itemModel;
            m_PurchaseAction = purchaseAction;
            RefreshItem();
        }

        void RefreshItem() {
            m_CoinCountText.text = "+" + m_PurchaseItemModel.CoinCount.ToString();
            // The hint label is written only when the model carries hints, as "X" followed by the
            // count.
            if (m_PurchaseItemModel.HintCount > 0) {
                m_HintCountText.text = "X" + m_PurchaseItemModel.HintCount;
            }
            m_PurchaseButton.gameObject.SetActive(m_PurchaseItemModel.RevenueType == PurchaseType.Coin);
            m_VideoButton.gameObject.SetActive(m_PurchaseItemModel.RevenueType == PurchaseType.Video);
            // The price label is set even for a video entry, whose purchase button is hidden.
            m_PurchaseButton.GetComponentInChildren<Text>().text = "$ " + m_PurchaseItemModel.Price;
        }
    }
}
