using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in a new, empty scene, with plain logs kept off the console.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Application.quietLog = true;
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
    }
}
