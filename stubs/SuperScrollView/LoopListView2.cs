// Stand-in for SuperScrollView's list (namespace SuperScrollView): LoopListView2, LoopListViewItem2,
// LoopListViewInitParam. Every item 0..count-1 is shown (until the callback returns null); no
// scrolling is simulated: the panel's position is an item index, and snapping happens on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SuperScrollView
{
    public class LoopListViewInitParam
    {
        public float mSnapVecThreshold;
        public float mSmoothDumpRate;
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        [NonSerialized] internal string m_PrefabName;

        [NonSerialized] private bool m_IsInitHandlerCalled;
        [NonSerialized] private float m_StartPosOffset;

        public bool IsInitHandlerCalled { get { return m_IsInitHandlerCalled; } set { m_IsInitHandlerCalled = value; } }
        public float StartPosOffset { get { return m_StartPosOffset; } set { m_StartPosOffset = value; } }
    }

    public class LoopListView2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public float mSmoothDumpRate;
        public PointerEventData mPointerEventData;
        public Action<LoopListView2, LoopListViewItem2> mOnSnapNearestChanged;
        public Action mOnBeginDragAction;
        public Action mOnDragingAction;
        public Action mOnEndDragAction;

        [NonSerialized] private Func<LoopListView2, int, LoopListViewItem2> m_OnGetItemByIndex;
        [NonSerialized] private readonly List<LoopListViewItem2> m_Items = new List<LoopListViewItem2>();
        [NonSerialized] private readonly Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
        [NonSerialized] private readonly Dictionary<string, List<LoopListViewItem2>> m_Pool = new Dictionary<string, List<LoopListViewItem2>>();
        [NonSerialized] private bool m_Inited;
        [NonSerialized] private int m_TotalCount;
        [NonSerialized] private int m_PanelIndex;
        [NonSerialized] private int m_SnapTarget = -1;
        [NonSerialized] private int m_CurSnapNearestItemIndex = -1;

        public int ItemTotalCount { get { return m_TotalCount; } }

        /// <summary>The item the panel has settled on (-1 before the first frame after InitListView).</summary>
        public int CurSnapNearestItemIndex { get { return m_CurSnapNearestItemIndex; } }

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            // Only mSmoothDumpRate is copied here. mSnapVecThreshold is ignored, though
            // SuperScrollView uses it to decide when snapping starts.
            if (initParam != null) mSmoothDumpRate = initParam.mSmoothDumpRate;
            m_OnGetItemByIndex = onGetItemByIndex;
            m_Inited = true;
            m_PanelIndex = 0;
            SetListItemCount(itemTotalCount, true);
        }

        /// <summary>A new (or recycled) copy of the item prefab named prefabName found under this list, parented beside it and active.</summary>
        public LoopListViewItem2 NewListViewItem(string prefabName)
        {
            List<LoopListViewItem2> pool;
            if (m_Pool.TryGetValue(prefabName, out pool))
            {
                pool.RemoveAll(i => i == null);
                if (pool.Count > 0)
                {
                    LoopListViewItem2 reused = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    reused.gameObject.SetActive(true);
                    return reused;
                }
            }
            GameObject prefab = FindPrefab(prefabName);
            if (prefab == null)
            {
                Debug.LogError("LoopListView2: no item prefab named " + prefabName + " under " + name);
                return null;
            }
            GameObject go = Instantiate(prefab, prefab.transform.parent);
            go.SetActive(true);
            LoopListViewItem2 item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
            item.m_PrefabName = prefabName;
            return item;
        }

        private GameObject FindPrefab(string prefabName)
        {
            GameObject prefab;
            if (m_Prefabs.TryGetValue(prefabName, out prefab) && prefab != null) return prefab;
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                foreach (Transform child in queue.Dequeue())
                {
                    if (child.name == prefabName)
                    {
                        prefab = child.gameObject;
                        prefab.SetActive(false);
                        m_Prefabs[prefabName] = prefab;
                        return prefab;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        public LoopListViewItem2 GetShownItemByIndex(int index)
        {
            return index >= 0 && index < m_Items.Count ? m_Items[index] : null;
        }

        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            m_SnapTarget = -1;
            // The offset is ignored and the panel only moves to the item. SuperScrollView places
            // the item that many pixels from the viewport start.
            m_PanelIndex = Math.Max(0, Math.Min(itemIndex, m_Items.Count - 1));
        }

        public void RefreshAllShownItem()
        {
            for (int i = 0; i < m_Items.Count; i++) RefreshItemByItemIndex(i);
        }

        /// <summary>Asks the callback again for the item at itemIndex and recycles the old one.</summary>
        public void RefreshItemByItemIndex(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= m_Items.Count) return;
            LoopListViewItem2 old = m_Items[itemIndex];
            LoopListViewItem2 item = Fetch(itemIndex);
            if (item == null) return;
            m_Items[itemIndex] = item;
            if (item != old)
            {
                if (old != null) item.transform.SetSiblingIndex(old.transform.GetSiblingIndex());
                Recycle(old);
            }
        }

        /// <summary>Shows items 0..itemCount-1: drops those past the end, asks the callback for the missing ones.</summary>
        public void SetListItemCount(int itemCount, bool resetPos)
        {
            m_TotalCount = itemCount;
            // A negative count shows no items in this stub, while in SuperScrollView a negative
            // count makes the list endless.
            while (m_Items.Count > Math.Max(0, itemCount))
            {
                Recycle(m_Items[m_Items.Count - 1]);
                m_Items.RemoveAt(m_Items.Count - 1);
            }
            for (int i = m_Items.Count; i < itemCount; i++)
            {
                LoopListViewItem2 item = Fetch(i);
                if (item == null) break;
                m_Items.Add(item);
            }
            if (resetPos) m_PanelIndex = 0;
            m_PanelIndex = Math.Max(0, Math.Min(m_PanelIndex, m_Items.Count - 1));
        }

        /// <summary>The list snaps to the item on the next frame (then CurSnapNearestItemIndex and mOnSnapNearestChanged follow).</summary>
        public void SetSnapTargetItemIndex(int itemIndex)
        {
            m_SnapTarget = itemIndex;
        }

        private LoopListViewItem2 Fetch(int index)
        {
            return m_OnGetItemByIndex(this, index);
        }

        private void Recycle(LoopListViewItem2 item)
        {
            if (item == null) return;
            item.gameObject.SetActive(false);
            if (item.m_PrefabName == null) return;
            List<LoopListViewItem2> pool;
            if (!m_Pool.TryGetValue(item.m_PrefabName, out pool)) m_Pool[item.m_PrefabName] = pool = new List<LoopListViewItem2>();
            pool.Add(item);
        }

        private void Update()
        {
            if (!m_Inited || m_Items.Count == 0) return;
            if (m_SnapTarget >= 0)
            {
                m_PanelIndex = Math.Max(0, Math.Min(m_SnapTarget, m_Items.Count - 1));
                m_SnapTarget = -1;
            }
            if (m_CurSnapNearestItemIndex == m_PanelIndex) return;
            m_CurSnapNearestItemIndex = m_PanelIndex;
            if (mOnSnapNearestChanged != null) mOnSnapNearestChanged(this, m_Items[m_PanelIndex]);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            mPointerEventData = eventData;
            if (mOnBeginDragAction != null) mOnBeginDragAction();
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            mPointerEventData = eventData;
            if (mOnDragingAction != null) mOnDragingAction();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            mPointerEventData = null;
            if (mOnEndDragAction != null) mOnEndDragAction();
        }
    }
}
