/*
 * Holds a content RectTransform reference, and its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUIScrollListener : MonoBehaviour
{
    public RectTransform ContentRectr;
    float m_lastTime;
    // Use this for initialization
    void Start()
    {

    }
    void Update()
    {

    }
}
