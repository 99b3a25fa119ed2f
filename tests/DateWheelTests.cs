/*
 * Tests for three date wheels (year, month, day) that step when dragged vertically. They show the
 * value before, at and after the current one in text1 to text3. The wheels are built fresh for
 * each test and are linked: the day wheel follows the year and month shown, and wheels report a
 * date string and an age through DateAction. The start state is 2001, 2 and 2, and the tests trace
 * bounds, wrapping and February's length from there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DateWheelTests : SceneTest
{
    readonly YearUI m_Year;
    readonly MonthUI m_Month;
    readonly DayUI m_Day;

    /// <summary>
    /// xUnit creates a new instance per test, so every test starts from the same three wheels after
    /// one step.
    /// </summary>
    public DateWheelTests()
    {
        m_Year = Wheel<YearUI>();
        m_Month = Wheel<MonthUI>();
        m_Day = Wheel<DayUI>();
        Engine.Step();
    }

    /// <summary>
    /// The object is inactive while the texts are assigned, so the component's Awake only runs once
    /// all three are set.
    /// </summary>
    static T Wheel<T>() where T : DateBaseUI
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var w = go.AddComponent<T>();
        w.text1 = new GameObject("1").AddComponent<Text>();
        w.text2 = new GameObject("2").AddComponent<Text>();
        w.text3 = new GameObject("3").AddComponent<Text>();
        go.SetActive(true);
        return w;
    }

    /// <summary>
    /// Each repeat is a full gesture: begin at the origin, then drag dy pixels vertically.
    /// </summary>
    static void Drag(DateBaseUI w, float dy, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Input.mousePosition = Vector3.zero;
            Pointer(w, PointerAction.BeginDrag);
            Input.mousePosition = V(0, dy);
            Pointer(w, PointerAction.Drag);
        }
    }

    static string Shown(DateBaseUI w) => w.text1.text + " " + w.text2.text + " " + w.text3.text;

    /// <summary>
    /// Checks that the reported age is the whole number of years from the birth date to today.
    /// </summary>
    static void AssertAge(string age, int y, int m, int d)
    {
        int a = int.Parse(age);
        var born = new DateTime(y, m, d);
        Assert.True(born.AddYears(a) <= DateTime.Today && DateTime.Today < born.AddYears(a + 1));
    }

    [Fact]
    public void DraggingTheYearWheelStepsItAndReportsTheDateAndTheAge()
    {
        Assert.Equal("2000 2001 2002", Shown(m_Year));
        Assert.Equal("1 2 3", Shown(m_Month));
        Assert.Equal("1 2 3", Shown(m_Day));
        var got = new List<string>();
        m_Year.DateAction = (date, age) => got.Add(date + " " + age);

        // A 20 px drag steps one year. After both drags the centre is 2002, and both reports give
        // the unpadded date "2002-2-2".
        Drag(m_Year, 20);
        Assert.Equal("2001 2002 2003", Shown(m_Year));
        Drag(m_Year, 5);
        Assert.Equal(2002, m_Year.t2);
        Assert.Equal(2, got.Count);
        Assert.All(got, g => Assert.StartsWith("2002-2-2 ", g));
        AssertAge(got[0].Split(' ')[1], 2002, 2, 2);
    }

    [Fact]
    public void EachWheelStaysWithinItsBoundsAndMonthAndDayWrap()
    {
        int now = DateTime.Now.Year;
        // Dragging far past either end stops with the current year in the centre at the top, and
        // 1996 in the centre at the bottom.
        Drag(m_Year, 20, now - 1990);
        Assert.Equal($"{now - 1} {now} {now + 1}", Shown(m_Year));
        Drag(m_Year, -20, now - 1990);
        Assert.Equal("1995 1996 1997", Shown(m_Year));

        // Two steps back from month 2 show "11 12 1", so the months wrap. With January chosen, two
        // steps back from day 1 show 30 and 31.
        Drag(m_Month, -20, 2);
        Assert.Equal("11 12 1", Shown(m_Month));
        Drag(m_Month, 20);
        Assert.Equal("12 1 2", Shown(m_Month));
        Drag(m_Day, -20, 2);
        Assert.Equal("30 31 1", Shown(m_Day));
        Drag(m_Day, 20);
        Assert.Equal("31 1 2", Shown(m_Day));
    }

    [Fact]
    public void FebruarysDaysFollowTheYearAndTheMonth()
    {
        var got = new List<string>();
        m_Month.DateAction = (date, age) => got.Add(date);
        // In 2001 February shows 28 days. Changing the year resets the day to 1, and 2000 then
        // shows 29.
        Drag(m_Day, -20, 2);
        Assert.Equal("27 28 1", Shown(m_Day));
        Drag(m_Year, -20);
        Assert.Equal("1 2 3", Shown(m_Day));
        Drag(m_Day, -20, 2);
        Assert.Equal("28 29 1", Shown(m_Day));
        Drag(m_Year, 20);
        Assert.Equal("1 2 3", Shown(m_Day));

        // Going back to February from day 31 of January clamps the day to 28. The month's second
        // report is "2001-2-28".
        Drag(m_Month, -20);
        Drag(m_Day, -20, 2);
        Assert.Equal("30 31 1", Shown(m_Day));
        Drag(m_Month, 20);
        Assert.Equal("27 28 1", Shown(m_Day));
        Assert.Equal("2001-2-28", got[1]);
    }
}
