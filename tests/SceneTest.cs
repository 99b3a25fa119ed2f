using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in a new, empty scene, with plain logs kept off the console; the helpers build
/// and drive what several test classes share.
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

    protected static Vector3 V(float x, float y = 0, float z = 0) => new Vector3(x, y, z);

    protected static void Near(Vector3 a, Vector3 b, float tol = 1e-3f) => Assert.True((a - b).magnitude < tol, a + " != " + b);

    /// <summary>A new object named name under parent at the local pos, with a T added (or its Transform).</summary>
    protected static T Child<T>(Component parent, string name, Vector3 pos = default) where T : Component
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        t.localPosition = pos;
        return t.gameObject.AddComponent<T>();
    }

    protected static GameObject Block(Vector3 at, Vector3 size, string layer)
    {
        var g = new GameObject(layer, typeof(BoxCollider)) { layer = LayerMask.NameToLayer(layer) };
        g.transform.position = at;
        g.GetComponent<BoxCollider>().size = size;
        return g;
    }

    /// <summary>A car as the scene holds it, its parts set before it wakes.</summary>
    protected static RouteCar Car(float z = 0)
    {
        var g = new GameObject("car");
        g.SetActive(false);
        g.transform.position = V(0, 0, z);
        g.AddComponent<Rigidbody>();
        var c = g.AddComponent<RouteCar>();
        var t = g.transform;
        Child<BoxCollider>(t, "body").gameObject.layer = LayerMask.NameToLayer("car");
        c.LeftWheelCollider = Child<WheelCollider>(t, "left wheel", V(-1));
        c.RightWheelCollider = Child<WheelCollider>(t, "right wheel", V(1));
        c.LeftCCheck = Child<AICameraCheck>(t, "left eye", V(-1, 0, 1));
        c.RightCCheck = Child<AICameraCheck>(t, "right eye", V(1, 0, 1));
        c.GrayCheckArry = new GrayCheck[5];
        for (int i = 0; i < 5; i++) c.GrayCheckArry[i] = Child<GrayCheck>(t, "gray", V(i * 0.5f - 1, 0, 1));
        c.ForwardCheckArry = new[] { Child<ForwardCheck>(t, "forward", V(0, 0, 1)) };
        c.ForwardCheckArry[0].CarTr = t;
        c.WaterCheck = Child<WaterCheck>(t, "water");
        c.WaterCheck.InTrArry = new[] { c.WaterCheck.transform };
        c.L_MeshTrs = c.R_MeshTrs = new Transform[0];
        c.UpAndDownPowerPointTr = t;
        c.CarCamera = Child<Camera>(t, "camera");
        c.HotTip = Child<Animation>(t, "tip").gameObject;
        g.SetActive(true);
        return c;
    }

    /// <summary>Where the program puts the labels over the scene's objects.</summary>
    protected static Transform LabelRoot() => Camera.main.transform.Find("Canvas/ShowTextRoot");

    protected static void Click(Vector3 at)
    {
        Input.mousePosition = at;
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    protected static void Pointer(Component target, PointerAction action, PointerEventData data = null) =>
        EventSystem.Pointer(target.gameObject, action, data ?? new PointerEventData(null));

    protected static FieldInfo PrivateField<T>(string name) => typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
}
