// The start: does the engine's part for AdminApp and no more. It makes the objects the scripts look
// up at start (a camera tagged MainCamera with the child Canvas/ShowTextRoot, a camera tagged
// modelcamera) and a root object with AdminApp, runs frames until the editor UI stands under the
// root, and prints what it built.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        GameObject root = Start();
        Print(root.transform, 0);
        return root.transform.childCount > 0 ? 0 : 1;
    }

    /// <summary>Builds the scene's start objects and runs frames until AdminApp has built its UI (at most ten seconds).</summary>
    public static GameObject Start()
    {
        var mainCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(mainCamera.transform, false);
        new GameObject("ShowTextRoot", typeof(RectTransform)).transform.SetParent(canvas.transform, false);
        new GameObject("Model Camera", typeof(Camera)) { tag = "modelcamera" };
        var root = new GameObject("AdminApp", typeof(RectTransform), typeof(AdminApp));
        for (int i = 0; i < 500 && root.transform.childCount == 0; i++)
        {
            Engine.Step();
        }
        return root;
    }

    static void Print(Transform t, int depth)
    {
        var names = Array.ConvertAll(t.GetComponents<Component>(), c => c.GetType().Name);
        Console.WriteLine(new string(' ', depth * 2) + t.name + " [" + string.Join(", ", names) + "]");
        foreach (Transform child in t)
        {
            Print(child, depth + 1);
        }
    }
}
