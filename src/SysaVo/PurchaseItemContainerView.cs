/*
 * Lays out store items in a grid and reuses their rows. UpdateItemContainerInfo stores the models
 * and the callback, then rebuilds the rows: all existing rows are hidden, row i is reused and
 * shown again or created from the PurchaseCoinItem prefab when too few exist, and each row gets
 * its model and the callback. Update follows the grid's preferred height and resizes this
 * RectTransform to match, so the container grows or shrinks with the number of rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SysaVo
{
    /// <summary>
    /// 购物商城容器
    /// </summary>
    public class PurchaseItemContainerView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_PurcaseItemContainer;

        [SerializeField]
        private GridLayoutGroup m_ItemLayoutGroup;

        private GameObject m_PurchaseItemPrefab;

        private System.Action<PurchaseStoreItemModel> m_PurchaseAction;

        private List<PurchaseStoreItemModel> m_PurchaseItemModelList;

        private List<PurchaseStoreItem> m_PurchaseStoreItemList;

        private float m_ItemContainerPreferredHeight;

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {
            // Compares against the cached height, so the size is written only on frames where the
            // layout's preferred height has changed.
            if (m_ItemContainerPreferredHeight != m_ItemLayoutGroup.preferredHeight)
            {
                m_ItemContainerPreferredHeight = m_ItemLayoutGroup.preferredHeight;
                var rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, m_ItemContainerPreferredHeight);
            }
        }

        public void UpdateItemContainerInfo(List<PurchaseStoreItemModel> itemModelList, System.Action<PurchaseStoreItemModel> purchaseAction)
        {
            m_PurchaseItemModelList = itemModelList;
            m_PurchaseAction = purchaseAction;
            RefreshItemUI();
        }

        private void RefreshItemUI()
        {
            if (m_PurchaseItemPrefab == null)
            {
                m_PurchaseItemPrefab = AssetUtils.GetPrefabView("PurchaseCoinItem", true);
            }
            if (m_PurchaseStoreItemList == null)
            {
                m_PurchaseStoreItemList = new List<PurchaseStoreItem>();
            }

            // A null model list leaves the current rows exactly as they are.
            if (m_PurchaseItemModelList != null)
            {
                // Hiding every row first keeps rows past the new list length hidden: a list of 2
                // after a list of 5 leaves rows 2 to 4 inactive.
                foreach (var item in m_PurchaseStoreItemList)
                {
                    item.gameObject.SetActive(false);
                }

                for (int i = 0; i < m_PurchaseItemModelList.Count; i++)
                {
                    var itemModel = m_PurchaseItemModelList[i];
                    PurchaseStoreItem storeItem = null;
                    if (m_PurchaseStoreItemList.Count <= i)
                    {
                        var storeItemGo = GameObject.Instantiate(m_PurchaseItemPrefab);
                        // SetParent keeps the world transform by default, so the local scale is
                        // reset to one to match the grid.
                        storeItemGo.transform.SetParent(m_PurcaseItemContainer);
                        storeItemGo.transform.localScale = Vector3.one;
                        storeItem = storeItemGo.GetComponent<PurchaseStoreItem>();
                        m_PurchaseStoreItemList.Add(storeItem);
                    }
                    else
                    {
                        storeItem = m_PurchaseStoreItemList[i];
                        storeItem.gameObject.SetActive(true);
                    }
                    storeItem.UpdateStoreItemInfo(itemModel, m_PurchaseAction);
                }
            }
        }
    }
}
