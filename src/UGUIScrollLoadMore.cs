/*
 * Turns scrolling to either end of a scroll view into a refresh or load-more callback, and only
 * fires after a drag has ended or a scroll-wheel event has arrived.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UGUIScrollLoadMore : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IScrollHandler
{
    public ScrollRect Scrollview;
    public RectTransform ScrollViewContent;
    public Scrollbar Scrollbar;
    bool EnableLoadMore = true;
    bool EnableRefresh = true;
    Action m_LoadMore;
    Action m_Refresh;
    /// <summary>
    /// Set on end-drag or scroll, and cleared on begin-drag or after a callback, so each gesture
    /// triggers at most one callback.
    /// </summary>
    bool DragEnd;
    // Use this for initialization
    void Start()
    {
        Scrollview.onValueChanged.AddListener(scrollViewValueChanged);
    }

    public void SetScrollEvent(Action loadMore, Action refresh)
    {
        m_LoadMore = loadMore;
        m_Refresh = refresh;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DragEnd = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragEnd = true;
    }

    public void OnScroll(PointerEventData eventData)
    {
        DragEnd = true;
    }

    /// <summary>
    /// Runs on every scroll position change, including inertia after release, which is when DragEnd
    /// is already true.
    /// </summary>
    void scrollViewValueChanged(Vector2 delta)
    {
        // A scrollbar value above 0.98 calls refresh, and a value below 0.02 calls load more.
        if (Scrollbar.value - 0.98 > 0 && m_Refresh != null && DragEnd)
        {
            m_Refresh();
            EnableRefresh = false;
            DragEnd = false;
        }
        else if (Scrollbar.value < 0.02 && m_LoadMore != null && DragEnd)
        {
            m_LoadMore();
            EnableLoadMore = false;
            DragEnd = false;
        }
    }
}
