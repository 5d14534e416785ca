/*
 * Lays out a grid of coin pack entries from a list of item models and keeps this object's height
 * matched to the grid. UpdateItemContainerInfo stores the models and the callback and rebuilds the
 * entries. Entries are pooled: earlier ones are hidden and then reused by index, and new ones are
 * instantiated only when the list grows past the pool. Update follows the grid's preferred height
 * every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
	public class PurchaseItemContainerView : MonoBehaviour
	{

        [SerializeField]
        RectTransform m_PurcaseItemContainer;
        [SerializeField]
        GridLayoutGroup m_ItemLayoutGroup;

        /// <summary>
        /// Loaded from the "PurchaseCoinItem" prefab on the first refresh and reused afterwards.
        /// </summary>
        GameObject m_PurchaseItemPrefab;

        System.Action<PurchaseStoreItemModel> m_PurchaseAction;
        List<PurchaseStoreItemModel> m_PurchaseItemModelList;
        List<PurchaseStoreItem> m_PurchaseStoreItemList;
        
        float m_ItemContainerPreferredHeight;

        void Start()
        {
            
        }

        void Update()
        {
            // Resizes only when the grid's preferred height changes, and keeps the current width;
            // the stored height starts at zero, so any non-zero grid height triggers the first
            // resize.
            if(m_ItemContainerPreferredHeight != m_ItemLayoutGroup.preferredHeight) {
                m_ItemContainerPreferredHeight = m_ItemLayoutGroup.preferredHeight;
                RectTransform itemTransform = this.GetComponent<RectTransform>();
                itemTransform.sizeDelta = new Vector2(itemTransform.sizeDelta.x, m_ItemContainerPreferredHeight);
            }
        }

        public void UpdateItemContainerInfo(List<PurchaseStoreItemModel> itemModelList, System.Action<PurchaseStoreItemModel> purchaseAction) {
            m_PurchaseItemModelList = itemModelList;
            m_PurchaseAction = purchaseAction;
            RefreshItemUI();
        }

        void RefreshItemUI() {
            if(m_PurchaseItemPrefab == null) {
                m_PurchaseItemPrefab = AssetUtils.GetPrefabView("PurchaseCoinItem", true);
            }

            if (m_PurchaseStoreItemList == null) {
                m_PurchaseStoreItemList = new List<PurchaseStoreItem>();
            }

            if (m_PurchaseItemModelList != null) {
                // Every pooled entry is hidden first, so entries beyond the new list length stay
                // hidden; e.g. five pooled entries and a list of three leave entries 3 and 4
                // inactive.
                foreach (PurchaseStoreItem storeItem in m_PurchaseStoreItemList) {
                    storeItem.gameObject.SetActive(false);
                }
                for (int i = 0; i < m_PurchaseItemModelList.Count; i++) {
                    PurchaseStoreItemModel itemModel = m_PurchaseItemModelList[i];
                    PurchaseStoreItem purchaseItem = null;
                    if(m_PurchaseStoreItemList.Count <= i) {
                        GameObject itemObject = Instantiate(m_PurchaseItemPrefab);
                        itemObject.transform.SetParent(m_PurcaseItemContainer);
                        itemObject.transform.localScale = Vector3.one;
                        purchaseItem = itemObject.GetComponent<PurchaseStoreItem>();
                        m_PurchaseStoreItemList.Add(purchaseItem);
                    } else {
                        purchaseItem = m_PurchaseStoreItemList[i];
                        purchaseItem.gameObject.SetActive(true);
                    }
                    purchaseItem.UpdateStoreItemInfo(itemModel, m_PurchaseAction);
                }
            }
        }
    }
}
