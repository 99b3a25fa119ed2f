/*
 * Runs a year picker showing three consecutive years, with the middle value t2 as the selected
 * year. Dragging far enough shifts all three years by one. After that the day picker is corrected
 * for February, and DateAction receives a year-month-day string plus an age from Util.GetAge. The
 * code reads and writes the static MonthUI and DayUI instances, so those must exist before any
 * drag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class YearUI : DateBaseUI, IDragHandler, IBeginDragHandler
{
    public static YearUI instance;
    private void Awake()
    {
        t1 = 2000;
        t2 = 2001;
        t3 = 2002;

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
        ShowYearNum();
    }

    /// <summary>
    /// 开始拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        first = Input.mousePosition;
    }
    /// <summary>
    /// 拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        second = Input.mousePosition;
        // A drag of touchinterval pixels or more steps the year: dragging down goes back, dragging
        // up goes forward. Update moves first only every 60 frames, so one long drag keeps
        // stepping on each drag event.
        if (first.y - second.y >= touchinterval)
        {
            ChangeYearSub();
        }
        if (second.y - first.y >= touchinterval)
        {
            ChangeYearAdd();
        }
        ShowYearNum();
        DayUI.instance.yearnum = t2;
        YearToDay();
        DayUI.instance.ShowDayNum();

        if (DateAction != null)
        {
            DateAction($"{instance.t2}-{MonthUI.instance.t2}-{DayUI.instance.t2}", Util.GetAge(instance.t2, MonthUI.instance.t2, DayUI.instance.t2).ToString());
        }
    }


    private void Update()
    {
        if (Time.frameCount % 60 == 0)
        {
            first = second;
        }
    }
    /// <summary>
    /// 点击改变天数
    /// </summary>
    private void YearToDay()
    {
        if (MonthUI.instance.t2 == 2)
        {
            // Leap rule: 2024 and 2000 qualify, 1900 does not. Days reset to 1, 2, 3 if a shown
            // day is 30 or more, or if a 28 sits right before a 1, which skips 29.
            if ((t2 % 4 == 0) && (t2 % 100 != 0) || (t2 % 400 == 0))
            {

                if (DayUI.instance.t1 >= 30 || DayUI.instance.t2 >= 30 || DayUI.instance.t3 >= 30)
                {
                    SetDay();
                }
                else if (DayUI.instance.t1 == 28 && DayUI.instance.t2 == 1 || DayUI.instance.t2 == 28 && DayUI.instance.t3 == 1)
                {
                    SetDay();
                }

            }
            else
            {
                // In a common year, any shown day of 29 or more resets the list.
                if (DayUI.instance.t1 >= 29 || DayUI.instance.t2 >= 29 || DayUI.instance.t3 >= 29)
                {
                    SetDay();
                }
            }
        }
    }
    /// <summary>
    /// 设置天数
    /// </summary>
    private void SetDay()
    {
        DayUI.instance.t1 = 1;
        DayUI.instance.t2 = 2;
        DayUI.instance.t3 = 3;
    }

    /// <summary>
    /// 改变年数的增加
    /// </summary>
    private void ChangeYearAdd()
    {
        // Stops once t3 passes the current year, so t2 can reach the current year but not go past
        // it.
        if (t3 > System.DateTime.Now.Year)
        {
            return;
        }

        t1 = t2;
        t2 = t3;
        t3 = t3 + 1;
    }
    /// <summary>
    /// 改变年数的减少
    /// </summary>
    private void ChangeYearSub()
    {
        // From 1996, 1997, 1998 one step gives 1995, 1996, 1997, and the next step is refused, so
        // t2 never goes below 1996.
        if (t1 < 1996)
        {
            return;
        }

        t3 = t2;
        t2 = t1;
        t1 = t1 - 1;
    }
    /// <summary>
    /// 显示年数
    /// </summary>
    private void ShowYearNum()
    {
        text1.text = t1.ToString();
        text2.text = t2.ToString();
        text3.text = t3.ToString();
    }

}
