using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the year, month and day wheels share: t2 is the chosen value and t1, t3 its neighbours,
/// shown in text1..text3; first and second are the drag's start and latest mouse positions.
/// </summary>
public class DateBaseUI : MonoBehaviour
{
    public int t1;
    public int t2;
    public int t3;
    public Text text1;
    public Text text2;
    public Text text3;
    public Vector3 first;
    public Vector3 second;
    /// <summary>
    /// Gets the chosen date as "year-month-day" and the age it gives, after each drag on this wheel.
    /// </summary>
    public Action<string, string> DateAction;
}
