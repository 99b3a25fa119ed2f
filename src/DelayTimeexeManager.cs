using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs each added function once, after its delay has passed in frame time.
/// </summary>
public class DelayTimeexeManager : SingletonMono<DelayTimeexeManager>
{
    private readonly List<DelayFunStruct> m_DelayFuns = new List<DelayFunStruct>();

    public void Init()
    {
        m_DelayFuns.Clear();
    }

    public void Add(DelayFunStruct fun)
    {
        m_DelayFuns.Add(fun);
    }

    /// <summary>Drops every waiting function without running it.</summary>
    public void Clear()
    {
        m_DelayFuns.Clear();
    }

    void Update()
    {
        // Only the functions waiting when the frame began count down; those a function adds wait
        // for the next frame, and a Clear from a function stops the rest.
        int count = m_DelayFuns.Count;
        for (int i = 0; i < count && i < m_DelayFuns.Count;)
        {
            DelayFunStruct item = m_DelayFuns[i];
            item.Delay -= Time.deltaTime;
            if (item.Delay > 0)
            {
                m_DelayFuns[i++] = item;
                continue;
            }
            m_DelayFuns.RemoveAt(i);
            count--;
            item.Fun?.Invoke();
        }
    }
}
