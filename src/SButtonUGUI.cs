using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Button on any UI object: a click action, and a press action that gets true on press and false
/// on release. A click can play the object's AudioSource and shrink the button while it is held.
/// </summary>
public class SButtonUGUI : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    private Action<GameObject> m_ClickAction;
    private Action<GameObject, bool> m_PressAction;
    private bool m_IsSound;
    private bool m_IsScale;
    private bool m_IsShrunk;
    private Vector3 m_Scale;

    /// <summary>
    /// isSound plays the AudioSource on this object, if it has one, on each click; isScale shrinks
    /// the button to 0.9 of its size while it is held.
    /// </summary>
    public void SetClick(Action<GameObject> click, bool isSound = true, bool isScale = true)
    {
        m_ClickAction = click;
        m_IsSound = isSound;
        m_IsScale = isScale;
    }

    public void SetPress(Action<GameObject, bool> press)
    {
        m_PressAction = press;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_ClickAction == null)
        {
            return;
        }
        if (m_IsSound)
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source != null)
            {
                source.Play();
            }
        }
        m_ClickAction(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_IsScale && !m_IsShrunk)
        {
            m_Scale = transform.localScale;
            transform.localScale = m_Scale * 0.9f;
            m_IsShrunk = true;
        }
        m_PressAction?.Invoke(gameObject, true);
    }

    /// <summary>
    /// The size is restored only after a press that shrank it.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_IsShrunk)
        {
            transform.localScale = m_Scale;
            m_IsShrunk = false;
        }
        m_PressAction?.Invoke(gameObject, false);
    }
}
