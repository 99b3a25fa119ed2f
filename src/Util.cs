using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using XLua;

/// <summary>
/// Shared helpers: string checks, coroutines that outlive their caller, tweens and Lua tables.
/// </summary>
public static class Util
{
    public static bool IsEmpty(string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>Runs the coroutine on the always-present DelayTimeexeManager, so it goes on whatever its caller does.</summary>
    public static Coroutine StartTask(IEnumerator task)
    {
        return SingletonMono<DelayTimeexeManager>.I.StartCoroutine(task);
    }

    public static void StopTask(Coroutine task)
    {
        if (task != null && DelayTimeexeManager.IsValid())
        {
            DelayTimeexeManager.I.StopCoroutine(task);
        }
    }

    public static void KillTweener(Tweener tweener)
    {
        if (tweener != null)
        {
            tweener.Kill();
        }
    }

    /// <summary>
    /// Copies a Lua table into a dictionary keyed by the keys' text, nested tables included, so it
    /// is sent as one object. For example {name="a", pos={x=1}} gives name: "a", pos: {x: 1}.
    /// </summary>
    public static Dictionary<string, object> LuatableToDic(LuaTable table)
    {
        var dic = new Dictionary<string, object>();
        table.ForEach<object, object>((key, value) =>
        {
            LuaTable child = value as LuaTable;
            dic[key.ToString()] = child != null ? LuatableToDic(child) : value;
        });
        return dic;
    }

    /// <summary>Age in whole years today of someone born on the given date.</summary>
    public static int GetAge(int year, int month, int day)
    {
        DateTime today = DateTime.Today;
        int age = today.Year - year;
        if (today.Month < month || today.Month == month && today.Day < day)
        {
            age--;
        }
        return age;
    }
}
