/*
 * Tests for the drone controller and the bolt and forward-check helpers around it. Drone builds a
 * UAVController with three one-second clips and a kinematic body under an optional home transform.
 * The tests check flight states over time, force and shoot-angle limits, the lighting label, reset
 * (home or in place in debug mode), the camera texture and grid position. They also check picking
 * the drone with the mouse, a bolt that stops at its distance or a trigger, and a forward check
 * that names what lies ahead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DroneTests : SceneTest
{
    /// <summary>
    /// The drone is on the "stuff" layer with a box collider, so clicks and ray checks can find it.
    /// The shoot point and camera are children.
    /// </summary>
    static UAVController Drone(Transform home, Vector3 pos)
    {
        var go = new GameObject("uav") { layer = LayerMask.NameToLayer("stuff") };
        go.transform.SetParent(home, false);
        go.transform.localPosition = pos;
        var u = go.AddComponent<UAVController>();
        u.Ani = go.AddComponent<Animation>();
        u.Ani.clips = new[] { "start", "fly", "stop" }.Select(n => new AnimationClip { name = n, length = 1 }).ToArray();
        u.Rg = go.AddComponent<Rigidbody>();
        u.Rg.isKinematic = true;
        u.UavBoxCollider = go.AddComponent<BoxCollider>();
        u.ShootTr = Child<Transform>(u, "shoot");
        u.LightingCamera = Child<Camera>(u, "cam");
        return u;
    }

    [Fact]
    public void DroneTakesOffLiftsOnItsClampedForceCarriesItsLabelAndLandsHome()
    {
        Program.Start();
        var home = new GameObject("home").transform;
        var u = Drone(home, V(1, 0, 10));
        Engine.Step();
        int calls = 0;
        u.SetUavCallBack(() => calls++);
        u.InitLightingText(3);
        float fixedBefore = Time.fixedTime;

        // A positive force is accepted and a negative one refused. Turning is refused while the
        // drone is not yet flying.
        Assert.True(u.SetUavForce(500, 0, 0));
        Assert.False(u.SetUavForce(-10, 0, 0));
        Assert.False(u.SetUavAngleSpeed(10));
        // After 1.9 seconds the drone is in state 2 with physics on and the fly clip running at
        // speed 5.
        Engine.Run(1.9f);
        Assert.Equal(2, u.flyState);
        Assert.False(u.Rg.isKinematic);
        Assert.Equal(5f, u.Ani["fly"].speed);
        Engine.Run(1);
        Assert.InRange(u.transform.position.y, 40, 50);
        Assert.True(u.SetUavAngleSpeed(10));
        // The callback runs once per fixed step from the moment it was set.
        Assert.Equal(Mathf.RoundToInt((Time.fixedTime - fixedBefore) / Time.fixedDeltaTime), calls);

        // The first label under the label root shows the lighting number 1.2 units above the
        // drone.
        var label = LabelRoot().GetChild(0).GetComponent<Text>();
        u.SetLightingNum(7);
        Engine.Step();
        Assert.Equal("7", label.text);
        Near(u.transform.position + Vector3.up * 1.2f, label.transform.position);

        // ResetUav puts the drone back under home at its start offset, kinematic, in state 0.
        u.ResetUav();
        Assert.Same(home, u.transform.parent);
        Near(V(1, 0, 10), u.transform.localPosition);
        Assert.True(u.Rg.isKinematic);
        Assert.Equal(0, u.flyState);
    }

    [Fact]
    public void StartUavFliesWithoutForceAndADebugResetLandsItWhereItIs()
    {
        Program.Start();
        PltManager.I.DebugMode = 1;
        var u = Drone(null, Vector3.zero);
        Engine.Step();
        // StartUav flies without a force: state 1 at 1.86 seconds, state 2 by 1.9, and the drone
        // has not moved.
        u.StartUav();
        Engine.Run(1.86f);
        Assert.Equal(1, u.flyState);
        Engine.Run(0.04f);
        Assert.Equal(2, u.flyState);
        Near(Vector3.zero, u.transform.position);

        // A forward force of 50 carries the drone over 20 units along z within a second, while it
        // drops below -4.
        Assert.True(u.SetUavForce(0, 50, 0));
        Engine.Run(1);
        Vector3 flown = u.transform.position;
        Assert.True(flown.z > 20 && flown.y < -4, flown.ToString());
        // In debug mode a reset stops the flight but leaves the drone where it was, even after a
        // further step.
        u.ResetUav();
        Assert.Equal(0, u.flyState);
        Assert.True(u.Rg.isKinematic);
        Engine.Step();
        Near(flown, u.transform.position);
    }

    [Fact]
    public void ShootAngleIsClampedToShootRange()
    {
        var u = Drone(null, Vector3.zero);
        u.ShootRange = new float[] { 5, 30 };
        // Each pair is an angle and its expected result within the range 5 to 30: 15 stays, 45
        // becomes 30 and -5 becomes 5.
        foreach (var c in new[] { new[] { 15f, 15 }, new[] { 45f, 30 }, new[] { -5f, 5 } })
        {
            u.SetUavShootAngle(c[0]);
            Assert.Equal(c[1], u.GetShootAngle(), 3);
        }
    }

    [Fact]
    public void CameraTextureIsMadeOnceUntilReleased()
    {
        var u = Drone(null, Vector3.zero);
        // The texture is made with the given size once, and a later call without sizes returns the
        // same one until it is released.
        Texture tex = u.LightCameraTex(64, 32);
        Assert.Same(tex, u.LightCameraTex());
        Assert.Equal(64, tex.width);
        u.SetCarCameraTex(tex);
        Assert.Same(tex, u.LightingCamera.targetTexture);
        Assert.True(u.LightingCamera.enabled);
        u.ReleaseCameraTex();
        Assert.False(u.LightingCamera.enabled);
        Assert.NotSame(tex, u.LightCameraTex());
    }

    [Fact]
    public void UavPosIsInTenthsOfTheGroupTruncatedTowardZero()
    {
        var group = new GameObject("group").transform;
        group.position = V(1, 1, 1);
        // Offsets from the group are 1.27, -0.04 and -0.35. In tenths these are 12.7, -0.4 and
        // -3.5, cut toward zero to 12, 0 and -3.
        var u = Drone(null, V(2.27f, 0.96f, 0.65f));
        Assert.Equal(new[] { 12, 0, -3 }, u.GetUavPos(group));
    }

    [Fact]
    public void InDebugModeOneAClickPicksTheDroneUpAndTheMouseDragsItUnlessRunning()
    {
        Program.Start();
        PltManager.I.DebugMode = 1;
        Camera cam = Camera.main;
        new GameObject("drag").AddComponent<DragRouteAround>().Camera = cam;
        var u = Drone(null, Vector3.zero);
        var car = new GameObject("car");
        car.SetActive(false);
        u.SetMainCamera(cam);
        u.SetRouterCar(car.AddComponent<RouteCar>());
        int picked = -1;
        u.SetSelectModelCallBack(i => picked = i);
        Engine.Step();

        // A click picks the drone, reports 1 to the selection callback and makes it the rig's
        // target. The mouse then drags it across the scene.
        Click(cam.WorldToScreenPoint(Vector3.zero));
        Assert.True(u.SelectedUav);
        Assert.Equal(1, picked);
        Assert.Same(u.transform, DragRouteAround.I.TargetTr);
        Input.mousePosition = cam.WorldToScreenPoint(V(3, 0, 0));
        Engine.Step();
        Near(V(3, 0, 0), u.transform.position);
        Click(Input.mousePosition);
        Assert.False(u.SelectedUav);

        // While the program runs, a click no longer picks the drone.
        PltManager.I.IsRun = true;
        Click(Input.mousePosition);
        Assert.False(u.SelectedUav);
    }

    [Fact]
    public void LightingBulletFliesToItsDistanceOrATriggerAndCallsBackOnce()
    {
        var go = new GameObject("bolt");
        var b = go.AddComponent<LightingBullet>();
        b.BulletRenderer = go.AddComponent<MeshRenderer>();
        b.BulletEffect = new GameObject("fx");
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<Rigidbody>().isKinematic = true;
        int blooms = 0;
        b.SetBloomCallBack(() => blooms++);
        // At speed 10 with distance 1, the bolt is still flying at 0.1 seconds and has stopped
        // near z 1 by 0.3. Reaching the distance alone does not call the callback, but Bloom does.
        b.Shoot(10, Vector3.forward, 1);
        Engine.Run(0.1f);
        Assert.True(b.Active && b.BulletEffect.activeSelf && b.BulletRenderer.enabled);
        Engine.Run(0.2f);
        Assert.False(b.Active || b.BulletEffect.activeSelf || b.BulletRenderer.enabled);
        Assert.InRange(go.transform.position.z, 1, 1.21f);
        b.Bloom();
        Assert.Equal(1, blooms);

        // The wall's face at z 3.5 meets the bolt's trigger near z 3, well before its distance of
        // 100, and the callback fires once.
        new GameObject("wall", typeof(BoxCollider)).transform.position = V(0, 0, 4);
        b.SetBloomCallBack(() => blooms++);
        b.Shoot(10, Vector3.forward, 100);
        Engine.Run(0.5f);
        Assert.False(b.Active);
        Assert.InRange(go.transform.position.z, 3, 3.3f);
        Assert.Equal(2, blooms);
    }

    [Fact]
    public void ForwardUAVCheckNamesTheCheckAheadWithinItsDistance()
    {
        Program.Start();
        var camTr = new GameObject("uavcam").transform;
        // The camera faces along x, so a named box at 5 is found and one at 20 is beyond the
        // check's reach.
        camTr.eulerAngles = V(0, 90, 0);
        var f = new GameObject("fwd").AddComponent<ForwardUAVCheck>();
        f.UavCameraTr = camTr;
        var box = new GameObject("box", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("modelname") };
        box.AddComponent<CheckName>().NowName = "tree";
        box.transform.position = V(5, 0, 0);
        Engine.Step();
        Assert.Equal("tree", f.HitName);
        box.transform.position = V(20, 0, 0);
        Engine.Step();
        Assert.False(f.Hit);
        Assert.Null(f.HitName);
    }
}
