/*
 * Tests for the camera rig tools and a few small scene helpers, driven by simulated mouse, keys
 * and screen size. Rig builds a DragRouteAround whose camera is a child of the rig transform, and
 * Drag moves the mouse a fixed amount each frame. Through these, the tests check orbit, pan, zoom
 * and pitch limits, and which cursor is shown. They also check that a selected object follows the
 * mouse over the ground, turns, rises and is handed to a delete callback. The full-screen manager,
 * the test-model push button and the auxiliary view switch are tested too.
 */
using UnityEngine;
using Xunit;

public class CameraToolTests : SceneTest
{
    /// <summary>
    /// The target sits at the origin, so orbiting turns around it. The single step lets the
    /// component start before any input arrives.
    /// </summary>
    static DragRouteAround Rig()
    {
        var d = new GameObject("drag").AddComponent<DragRouteAround>();
        d.RouteTr = new GameObject("rig").transform;
        d.Camera = new GameObject("cam", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
        d.Camera.transform.SetParent(d.RouteTr, false);
        d.TargetTr = new GameObject("target").transform;
        d.CommonCursorTex = new Texture2D(1, 1);
        d.RightCursorTex = new Texture2D(1, 1);
        d.MoveCursorTex = new Texture2D(1, 1);
        d.RouteSpeed = 200;
        Engine.Step();
        return d;
    }

    /// <summary>
    /// Adds step to the mouse position once per frame, so frames times step is the total drag.
    /// </summary>
    static void Drag(Vector3 step, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Input.mousePosition += step;
            Engine.Step();
        }
    }

    [Fact]
    public void RightDragOrbitsMiddleDragPansAndTheWheelZoomsWithTheirCursors()
    {
        var d = Rig();
        Transform rig = d.RouteTr;
        rig.position = V(0, 0, -10);
        Assert.Same(d.CommonCursorTex, Cursor.current);
        Input.SetMouseButton(1, true);
        Engine.Step();
        Assert.Same(d.RightCursorTex, Cursor.current);
        // Trace: 5 frames of 10 px is 50 px to the right, which orbits the rig 20 degrees (0.4
        // degree per pixel) around the origin at its distance of 10.
        Drag(V(10, 0), 5);
        Near(Quaternion.Euler(0, 20, 0) * V(0, 0, -10), rig.position);
        Assert.Equal(20, rig.eulerAngles.y, 2);
        Input.SetMouseButton(1, false);
        Engine.Step();
        Assert.Same(d.CommonCursorTex, Cursor.current);

        // Panning moves the rig against the mouse: 10 px to the right shifts it 1 unit to its
        // left.
        Vector3 from = rig.position, left = -rig.right;
        Input.SetMouseButton(2, true);
        Engine.Step();
        Assert.Same(d.MoveCursorTex, Cursor.current);
        Drag(V(10, 0), 1);
        Near(from + left, rig.position);
        Input.SetMouseButton(2, false);
        Engine.Step();
        Assert.Same(d.CommonCursorTex, Cursor.current);

        // One scroll step of -1 widens the field of view from 60 to 61.
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Step();
        Assert.Equal(61, d.Camera.fieldOfView);
        // A null texture falls back to the common cursor.
        d.SetMouseCursor(null, Vector2.zero, 1);
        Assert.Same(d.CommonCursorTex, Cursor.current);
    }

    [Fact]
    public void PitchComesBackIntoItsBandAndZoomStopsOneStepPastItsBounds()
    {
        var d = Rig();
        Transform rig = d.RouteTr;
        Input.SetMouseButton(1, true);
        Engine.Step();
        // Dragging 30 px up from a level pitch leaves it at 0, so pitch does not go below its
        // band.
        Drag(V(0, 10), 3);
        Assert.Equal(0, rig.localEulerAngles.x, 2);
        // 300 px down would reach 120 degrees at 0.4 per pixel, but pitch stops at 88. 10 px back
        // up then gives 84.
        Drag(V(0, -10), 30);
        Assert.Equal(88, rig.localEulerAngles.x, 1);
        Drag(V(0, 10), 1);
        Assert.Equal(84, rig.localEulerAngles.x, 1);

        // Holding the wheel settles the field of view at 131 when zooming out and at 4 when
        // zooming in.
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Run(2);
        Assert.Equal(131, d.Camera.fieldOfView);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Run(3);
        Assert.Equal(4, d.Camera.fieldOfView);
    }

    [Fact]
    public void SelectedObjectFollowsTheMouseOverTheGroundTurnsRisesAndIsHandedToDelete()
    {
        Camera cam = Rig().Camera;
        var obj = new GameObject("tree", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("obstacle") };
        var s = obj.AddComponent<SelectObject>();
        GameObject deleted = null;
        s.Init(cam, "obstacle", g => deleted = g);
        // The ground box is centred at y 0.5 with height 1, so its top is at y 1. It is on the
        // layer the selected object is moved over.
        var ground = new GameObject("stage", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("checktrack") };
        ground.transform.position = V(3, 0.5f, 0);
        ground.transform.localScale = V(2, 1, 4);
        Engine.Step();

        // Clicking the object selects it and makes it the rig's target.
        Click(cam.WorldToScreenPoint(Vector3.zero));
        Assert.Same(obj.transform, DragRouteAround.I.TargetTr);
        // With the mouse over the ground, the object moves there and sits on the ground's top at y
        // 1.
        Input.mousePosition = cam.WorldToScreenPoint(V(3, 0, 0));
        Engine.Step();
        Near(V(3, 1, 0), obj.transform.position);
        // Over one second, RightArrow turns it 10 degrees and UpArrow raises it 1 unit, from 1 to
        // 2.
        Input.SetKey(KeyCode.RightArrow, true);
        Input.SetKey(KeyCode.UpArrow, true);
        Engine.Run(1);
        Assert.Equal(10, obj.transform.eulerAngles.y, 1);
        Assert.Equal(2, obj.transform.position.y, 2);
        Input.SetKey(KeyCode.Delete, true);
        Engine.Step();
        Assert.Same(obj, deleted);

        // A second click lets go. While PltManager.I.IsRun is set, clicking and dragging the
        // object leaves it where it was.
        Input.SetKey(KeyCode.UpArrow, false);
        Click(Input.mousePosition);
        PltManager.I.IsRun = true;
        Vector3 at = obj.transform.position;
        Click(cam.WorldToScreenPoint(at));
        Drag(V(50, 0), 2);
        Near(at, obj.transform.position);
    }

    [Fact]
    public void FullScreenFollowsTheMonitorWidthAndEscapeGoesBackToAWindow()
    {
        Screen.SetResolution(1280, 720, false);
        new GameObject("fs").AddComponent<FullScreenMgr>();
        Engine.Step();
        Assert.False(Screen.fullScreen);
        // A screen width of 1920 switches to full screen at 1080 high. Escape returns to the 1280
        // by 720 window.
        Screen.SetResolution(1920, 1000, false);
        Engine.Step();
        Assert.True(Screen.fullScreen);
        Assert.Equal(1080, Screen.height);
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
    }

    [Fact]
    public void TestModelButtonPushesItsTargetLeft()
    {
        var body = new GameObject("model").AddComponent<Rigidbody>();
        body.useGravity = false;
        new GameObject("test").AddComponent<TestModelMgr>().target = body;
        // A click in the middle of the screen does nothing. The button near the top-left corner
        // pushes the body 0.15 to 0.25 units left within a second.
        Click(V(500, 300));
        Engine.Run(1);
        Near(Vector3.zero, body.transform.position);
        Click(V(50, Screen.height - 25));
        Engine.Run(1);
        Assert.InRange(body.transform.position.x, -0.25f, -0.15f);
    }

    [Fact]
    public void AuxiliarySwitchesBetweenTheNormalAndTheWireframeView()
    {
        var x = new GameObject("aux").AddComponent<XJFYAuxiliary>();
        var normal = new GameObject("shell");
        normal.SetActive(false);
        x.NoAuxObjs = new[] { normal };
        x.AuxRenders = new Renderer[] { new GameObject("wire").AddComponent<MeshRenderer>() };
        // Exe(true) shows the normal objects, hides the wireframe renderers and sets Aux.
        // Exe(false) reverses all three.
        x.Exe(true);
        Assert.True(normal.activeSelf && !x.AuxRenders[0].enabled && x.Aux);
        x.Exe(false);
        Assert.True(!normal.activeSelf && x.AuxRenders[0].enabled && !x.Aux);
    }
}
