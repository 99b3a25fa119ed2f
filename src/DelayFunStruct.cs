using System;

/// <summary>
/// A function that DelayTimeexeManager runs once Delay seconds have passed.
/// </summary>
public struct DelayFunStruct
{
    public float Delay;
    public Action Fun;

    public DelayFunStruct(float delay, Action fun)
    {
        Delay = delay;
        Fun = fun;
    }
}
