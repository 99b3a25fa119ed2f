using System;
using UnityEngine;

using UnityEngine.EventSystems;

/// <summary>
/// Three-row day wheel beside YearUI and MonthUI; t2 is the chosen day, t1 and t3 its neighbours,
/// wrapping from the month's last day to 1. February's length follows yearnum.
/// </summary>
public class DayUI : DateBaseUI, IDragHandler, IBeginDragHandler
{
    public static DayUI instance;
    /// <summary>
    /// The chosen year; YearUI sets it before ShowDayNum.
    /// </summary>
    public int yearnum;
    private void Awake()
    {
        t1 = 1;
        t2 = 2;
        t3 = 3;

        instance = this;
    }

    public int touchinterval = 10;
    private Color mohu = new Color32(1, 1, 1, 125);
    private Color black = new Color32(1, 1, 1, 255);
    void Start()
    {
        text1.color = mohu;
        text2.color = black;
        text3.color = mohu;
        yearnum = YearUI.instance.t2;
        ShowDayNum();
    }

    /// <summary>
    /// 开始拖动
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        first = Input.mousePosition;
    }
    /// <summary>
    /// 拖动
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        second = Input.mousePosition;
        // Each drag event moves at most one day; a downward drag lowers it.
        if (first.y - second.y >= touchinterval)
        {
            t2 = t2 == 1 ? DayCount() : t2 - 1;
        }
        if (second.y - first.y >= touchinterval)
        {
            t2 = t2 % DayCount() + 1;
        }
        ShowDayNum();

        if (DateAction != null)
        {
            DateAction($"{YearUI.instance.t2}-{MonthUI.instance.t2}-{instance.t2}", Util.GetAge(YearUI.instance.t2, MonthUI.instance.t2, instance.t2).ToString());
        }
    }

    private void Update()
    {
        // Every 60 frames the drag origin catches up, so a long drag keeps stepping.
        if (Time.frameCount % 60 == 0)
        {
            first = second;
        }
    }

    /// <summary>
    /// Days in MonthUI's month of yearnum; February has 29 in a leap year.
    /// </summary>
    private int DayCount()
    {
        return DateTime.DaysInMonth(yearnum, MonthUI.instance.t2);
    }

    /// <summary>
    /// 显示天数: a day past the month's end becomes its last day, and the neighbours are set again
    /// from t2, so they follow a new month or year.
    /// </summary>
    public void ShowDayNum()
    {
        int count = DayCount();
        if (t2 > count)
        {
            t2 = count;
        }
        t1 = t2 == 1 ? count : t2 - 1;
        t3 = t2 == count ? 1 : t2 + 1;
        text1.text = t1.ToString();
        text2.text = t2.ToString();
        text3.text = t3.ToString();
    }
}
