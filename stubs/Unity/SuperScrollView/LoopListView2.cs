// Stand-in for the SuperScrollView asset: LoopListView2 and its item, init parameter and enums,
// with the members the game added to its copy (the pull-to-refresh and load-more drag actions,
// GetPanelPosition, MovePanelToPosition). Items come from the prefab table by name and follow one
// another along the list; a list of known length keeps all its items, an endless one (count -1)
// those in its viewport. A drag moves the content and raises the drag actions, the refresh ones
// while the content is pulled past the list's start and the load-more ones otherwise; when it ends,
// the content springs back within the list, and a snapping list moves to its target or nearest item.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SuperScrollView
{
    public enum ItemCornerEnum { LeftBottom, LeftTop, RightTop, RightBottom }
    public enum ListItemArrangeType { TopToBottom, LeftToRight }
    public enum LoadingTipStatus { None, WaitRelease, WaitLoad, Loaded }

    public class LoopListViewInitParam
    {
        public float mDistanceForRecycle0 = 300;
        public float mDistanceForNew0 = 200;
        public float mDistanceForRecycle1 = 300;
        public float mDistanceForNew1 = 200;
        public float mSnapVecThreshold = 145;

        public static LoopListViewInitParam CopyDefaultInitParam() { return new LoopListViewInitParam(); }
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        internal string prefabName;
        public int ItemIndex { get; internal set; }
        public bool IsInitHandlerCalled { get; set; }
        public RectTransform CachedRectTransform { get { return (RectTransform)transform; } }
    }

    [RequireComponent(typeof(ScrollRect))]
    public class LoopListView2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        // Set by the scene: the list's direction and whether it snaps to items.
        public ListItemArrangeType mArrangeType;
        public bool mItemSnapEnable;

        public Action mOnBeginDragAction, mOnDragingAction, mOnEndDragAction;
        public Action mOnBeginDragLoadMoreAction, mOnDragingLoadMoreAction, mOnEndDragLoadMoreAction;
        public Action mOnBeginDragRefreshAction, mOnDragingRefreshAction, mOnEndDragRefreshAction;
        public Action<LoopListView2, LoopListViewItem2> mOnSnapNearestChanged;

        Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        int count;
        int? snapTarget;
        readonly List<LoopListViewItem2> shown = new List<LoopListViewItem2>();
        readonly List<LoopListViewItem2> pool = new List<LoopListViewItem2>();

        public ScrollRect ScrollRect { get { return GetComponent<ScrollRect>(); } }
        public bool IsDraging { get; private set; }
        public int CurSnapNearestItemIndex { get; private set; } = -1;
        public int ShownItemCount { get { return shown.Count; } }
        bool Vertical { get { return mArrangeType == ListItemArrangeType.TopToBottom; } }
        Vector2 ViewSize { get { return ((RectTransform)transform).sizeDelta; } }
        public float ViewPortSize { get { return Vertical ? ViewSize.y : ViewSize.x; } }

        // How far the content has moved from the list's start.
        float Offset
        {
            get { Vector3 p = ScrollRect.content.localPosition; return Vertical ? p.y : -p.x; }
            set { ScrollRect.content.localPosition = Vertical ? new Vector3(0, value) : new Vector3(-value, 0); }
        }

        float Size(LoopListViewItem2 item) { Vector2 s = item.CachedRectTransform.sizeDelta; return Vertical ? s.y : s.x; }
        float Unit { get { return shown.Count > 0 ? Size(shown[0]) : ViewPortSize; } }

        // Where an item starts along the list: after the items before it, or at index * size when endless.
        float Start(int index)
        {
            if (count < 0) return index * Unit;
            return shown.Where(i => i.ItemIndex < index).Sum(i => Size(i));
        }

        /// <summary>
        /// The init parameter is ignored here, while the asset uses its recycle and new-item
        /// distances to decide which items to build or drop around the viewport.
        /// </summary>
        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            count = itemTotalCount;
            foreach (LoopListViewItem2 item in shown.ToArray()) Recycle(item);
            Offset = 0;
            Fill();
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            count = itemCount;
            foreach (LoopListViewItem2 item in shown.Where(i => i.ItemIndex >= count).ToArray()) Recycle(item);
            Fill();
            if (resetPos) Offset = 0;
        }

        public void RefreshAllShownItem()
        {
            foreach (LoopListViewItem2 item in shown.ToArray()) Recycle(item);
            Fill();
        }

        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            LoopListViewItem2 item = pool.FirstOrDefault(i => i.prefabName == itemPrefabName);
            if (item != null)
            {
                pool.Remove(item);
                item.gameObject.SetActive(true);
                return item;
            }
            GameObject go = Instantiate(Resources.Load<GameObject>(itemPrefabName), ScrollRect.content);
            item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
            item.prefabName = itemPrefabName;
            return item;
        }

        public LoopListViewItem2 GetShownItemByItemIndex(int itemIndex) { return shown.FirstOrDefault(i => i.ItemIndex == itemIndex); }

        /// <summary>
        /// Empty here, unlike the asset, which lays the items out again; here Start and Clamp sum
        /// the item sizes anew on every call, so a changed size counts from the next call.
        /// </summary>
        public void OnItemSizeChanged(int itemIndex) { }

        public Vector3 GetItemCornerPosInViewPort(LoopListViewItem2 item, ItemCornerEnum corner)
        {
            float start = Start(item.ItemIndex) - Offset, size = Size(item);
            bool far = corner == ItemCornerEnum.RightTop || corner == ItemCornerEnum.RightBottom;
            bool bottom = corner == ItemCornerEnum.LeftBottom || corner == ItemCornerEnum.RightBottom;
            if (Vertical) return new Vector3(far ? item.CachedRectTransform.sizeDelta.x : 0, bottom ? -start - size : -start);
            return new Vector3(far ? start + size : start, bottom ? -item.CachedRectTransform.sizeDelta.y : 0);
        }

        // As the asset does, every shown item is recycled and the items are asked for anew.
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            float target = Start(itemIndex) - offset;
            foreach (LoopListViewItem2 item in shown.ToArray()) Recycle(item);
            Offset = target;
            Fill();
            Clamp();
        }

        public Vector3 GetPanelPosition() { return ScrollRect.content.localPosition; }

        public void MovePanelToPosition(Vector3 pos)
        {
            ScrollRect.content.localPosition = pos;
            Clamp();
            Fill();
        }

        public void SetSnapTargetItemIndex(int itemIndex)
        {
            snapTarget = count < 0 ? itemIndex : Math.Max(0, Math.Min(itemIndex, count - 1));
        }

        public void ClearSnapData() { snapTarget = null; }

        public void OnBeginDrag(PointerEventData eventData)
        {
            IsDraging = true;
            snapTarget = null;
            mOnBeginDragAction?.Invoke();
            mOnBeginDragLoadMoreAction?.Invoke();
            mOnBeginDragRefreshAction?.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            Offset += Vertical ? eventData.delta.y : -eventData.delta.x;
            ScrollRect.velocity = eventData.delta * (1f / Time.deltaTime);
            Fill();
            mOnDragingAction?.Invoke();
            (Offset < 0 ? mOnDragingRefreshAction : mOnDragingLoadMoreAction)?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            IsDraging = false;
            mOnEndDragAction?.Invoke();
            (Offset < 0 ? mOnEndDragRefreshAction : mOnEndDragLoadMoreAction)?.Invoke();
            // The content stops where the drag ends, unlike a ScrollRect with inertia on, which
            // lets it glide on and slow down.
            ScrollRect.velocity = Vector2.zero;
            if (!mItemSnapEnable) Clamp();
        }

        void Update()
        {
            if (onGetItemByIndex == null) return;
            if (mItemSnapEnable && !IsDraging)
            {
                float target = Start(snapTarget ?? Nearest());
                // Snapping starts as soon as the drag ends and covers 30% of the remaining
                // distance each frame, landing exactly once within one unit: from 0 to a target of
                // 100 it goes 30, 51, 65.7 and so on. The asset waits for the scroll velocity to
                // fall below mSnapVecThreshold first.
                Offset = Math.Abs(target - Offset) < 1 ? target : Offset + (target - Offset) * 0.3f;
                if (Offset == target) snapTarget = null;
            }
            if (count < 0) Fill();
            int nearest = Nearest();
            if (nearest == CurSnapNearestItemIndex) return;
            CurSnapNearestItemIndex = nearest;
            mOnSnapNearestChanged?.Invoke(this, GetShownItemByItemIndex(nearest));
        }

        int Nearest()
        {
            if (count < 0) return (int)Math.Round(Offset / Unit);
            LoopListViewItem2 item = shown.OrderBy(i => Math.Abs(Start(i.ItemIndex) - Offset)).FirstOrDefault();
            return item == null ? 0 : item.ItemIndex;
        }

        void Clamp()
        {
            if (count < 0) return;
            float max = Math.Max(0, shown.Sum(i => Size(i)) - ViewPortSize);
            Offset = Math.Max(0, Math.Min(Offset, max));
        }

        // Builds the items the list shows (all of them, or the viewport's when endless), in order.
        void Fill()
        {
            if (onGetItemByIndex == null) return;
            int first = 0, last = count - 1;
            if (count < 0)
            {
                first = (int)Math.Floor(Offset / Unit);
                last = (int)Math.Floor((Offset + ViewPortSize - 1) / Unit);
                foreach (LoopListViewItem2 item in shown.Where(i => i.ItemIndex < first || i.ItemIndex > last).ToArray()) Recycle(item);
            }
            for (int index = first; index <= last; index++)
            {
                if (GetShownItemByItemIndex(index) != null) continue;
                LoopListViewItem2 item = onGetItemByIndex(this, index);
                if (item == null) continue;
                item.ItemIndex = index;
                shown.Add(item);
            }
            shown.Sort((a, b) => a.ItemIndex.CompareTo(b.ItemIndex));
            for (int i = 0; i < shown.Count; i++) shown[i].transform.SetSiblingIndex(i);
        }

        void Recycle(LoopListViewItem2 item)
        {
            shown.Remove(item);
            item.gameObject.SetActive(false);
            pool.Add(item);
        }
    }
}
