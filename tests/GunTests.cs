/*
 * Checks, through the engine's frame stepping, how the gun turns and aims, how its count label and
 * camera texture behave, how a bullet flies and blooms, and how the laser draws its two lines.
 * Gun() builds each gun with a bottom, barrel, start, end and camera chain, so the bottom's yaw
 * carries the barrel and its muzzle points. Rotations passed without a second argument move over
 * later frames. A second argument of false applies them at once. Only the barrel angle is held
 * inside AniAngelRange.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GunTests : SceneTest
{
    /// <summary>
    /// The start point sits at the barrel's origin and the end point sits 2 along the barrel's
    /// local x. The aim direction therefore follows the barrel's local x, turned first by the
    /// barrel's z and then by the bottom's y.
    /// </summary>
    static GunController Gun()
    {
        var g = new GameObject("gun").AddComponent<GunController>();
        g.transform.position = V(0, 0, 10);
        g.BottomRotTr = Child<Transform>(g, "bottom");
        g.GunRotTr = Child<Transform>(g.BottomRotTr, "barrel");
        g.BulletStartTr = Child<Transform>(g.GunRotTr, "start");
        g.BulletEndTr = Child<Transform>(g.GunRotTr, "end", V(2));
        g.GunCamera = Child<Camera>(g, "cam");
        // The barrel's allowed angles run from -10 to 30 degrees. The bottom's yaw has no range,
        // as the clamping test shows.
        g.AniAngelRange = new float[] { -10, 30 };
        return g;
    }

    [Fact]
    public void GunTurnsAndAimsInTweensWithinItsRangeAndShowsItsCountOverIt()
    {
        Program.Start();
        var g = Gun();
        Engine.Step();
        g.InitGunText(4);
        // The label appears only after a few frames, so the test runs 0.04 s before reading the
        // first child of the label root.
        Engine.Run(0.04f);
        var label = LabelRoot().GetChild(0).GetComponent<Text>();
        Assert.Equal("4", label.text);
        g.SetGunBulletNum(3);
        Engine.Step();
        Assert.Equal("3", label.text);
        // The count label floats 1.2 above the gun's position.
        Near(g.transform.position + Vector3.up * 1.2f, label.transform.position);

        g.BottomRot(90);
        g.GunRot(45);
        Engine.Run(0.1f);
        // After 0.1 s the bottom is still partway to 90, which shows the turn is a tween and not a
        // jump.
        Assert.InRange(g.BottomRotTr.localEulerAngles.y, 1, 89);
        Engine.Run(0.3f);
        Assert.Equal(90, g.BottomRotTr.localEulerAngles.y, 2);
        // The barrel was asked for 45 degrees but ends at the range's upper bound of 30.
        Assert.Equal(30, g.GunRotTr.localEulerAngles.z, 2);
        // Local x turned 30 degrees about z gives (0.866, 0.5, 0). A further 90 degrees about y
        // sends x to -z, which gives (0, 0.5, -0.866).
        Near(V(0, 0.5f, -0.866f), g.BulletDefaultDir());
        Near(V(0, 0, 10), g.BullletBornPos());
    }

    [Fact]
    public void GunRotSetAtOnceIsClampedToTheLowerBound()
    {
        var g = Gun();
        // No frame runs in this test, so false must apply the angle at once. The -40 request
        // clamps to -10, and Unity reports -10 as 350.
        g.GunRot(-40, false);
        g.BottomRot(-20, false);
        Assert.Equal(350, g.GunRotTr.localEulerAngles.z, 2);
        Assert.Equal(340, g.BottomRotTr.localEulerAngles.y, 2);
    }

    [Fact]
    public void GunCameraTextureIsMadeOnceUntilReleased()
    {
        var g = Gun();
        // The first call sets the size, 64 wide and 32 high. The call without arguments then
        // returns the same cached texture.
        Texture tex = g.GunCameraTex(64, 32);
        Assert.Same(tex, g.GunCameraTex());
        Assert.Equal(32, tex.height);
        g.SetCarCameraTex(tex);
        Assert.Same(tex, g.GunCamera.targetTexture);
        Assert.True(g.GunCamera.enabled);
        // Releasing disables the camera and drops the cache, so the next call makes a new texture.
        g.ReleaseCameraTex();
        Assert.False(g.GunCamera.enabled);
        Assert.NotSame(tex, g.GunCameraTex());
    }

    [Fact]
    public void BulletFliesToItsDistanceOrATriggerThenBloomsAndCallsBackOnce()
    {
        var go = new GameObject("bullet");
        var b = go.AddComponent<Bullet>();
        b.BulletRenderer = go.AddComponent<MeshRenderer>();
        b.Effect = new GameObject("trail");
        b.EffectBoom = new GameObject("boom");
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<Rigidbody>().isKinematic = true;
        int blooms = 0;
        b.SetBloomCallBack(() => blooms++);
        // The bullet moves forward at 10 and stops after covering a distance of 1. The 1.21 upper
        // bound below allows for the last frame's step past that point.
        b.Shoot(10, Vector3.forward, 1);
        Engine.Run(0.1f);
        Assert.True(b.Active && b.Effect.activeSelf && !b.EffectBoom.activeSelf);
        Engine.Run(0.2f);
        Assert.False(b.Active || b.BulletRenderer.enabled || b.Effect.activeSelf);
        Assert.True(b.EffectBoom.activeSelf);
        Assert.InRange(go.transform.position.z, 1, 1.21f);
        // Whether the stop at the distance or this explicit Bloom makes the call, the callback
        // runs only once for the shot.
        b.Bloom();
        Assert.Equal(1, blooms);
        // Reset brings back the renderer and trail, hides the boom, and leaves the bullet
        // inactive, ready to shoot again.
        b.Reset();
        Assert.True(b.BulletRenderer.enabled && b.Effect.activeSelf && !b.EffectBoom.activeSelf && !b.Active);

        // The wall's unit box has its near face at z = 3.5. The bullet's unit trigger box reaches
        // that face when its centre is at 3, so the bullet stops well short of its distance of
        // 100.
        new GameObject("wall", typeof(BoxCollider)).transform.position = V(0, 0, 4);
        // The callback is registered again for the second shot. The hit on the wall alone brings
        // the count to 2.
        b.SetBloomCallBack(() => blooms++);
        b.Shoot(10, Vector3.forward, 100);
        Engine.Run(0.5f);
        Assert.InRange(go.transform.position.z, 3, 3.3f);
        Assert.Equal(2, blooms);
    }

    [Fact]
    public void LaserDrawsTheShotAndItsGuideToTheModelUnderTheMouseAndHidesThemOnRelease()
    {
        var cam = new GameObject("cam").AddComponent<Camera>();
        var l = new GameObject("laser").AddComponent<LaserController>();
        l.MainCamera = cam;
        l.LineRenderer = Child<LineRenderer>(l, "shot");
        l.LineLightingRender = Child<LineRenderer>(l, "guide");
        l.StartTr = Child<Transform>(l, "start", V(0, -1));
        // The model's box is scaled by 2 and centred at z = 10, so its front face is at z = 9. The
        // box in the default layer at z = 5 stands in front of it, yet the shot ends on the model,
        // so only the model layer is hit.
        var model = new GameObject("model", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("model") };
        model.transform.position = V(0, 0, 10);
        model.transform.localScale = Vector3.one * 2;
        new GameObject("other", typeof(BoxCollider)).transform.position = V(0, 0, 5);
        // With the mouse at the screen centre, the ray runs straight down +z from the camera at
        // the origin.
        Input.mousePosition = V(Screen.width / 2f, Screen.height / 2f);
        Input.SetMouseButton(0, true);
        Engine.Step();

        Assert.True(l.LineRenderer.enabled && l.LineLightingRender.enabled);
        Assert.Equal(2, l.LineRenderer.positionCount);
        Near(V(0, -1, 0), l.LineRenderer.GetPosition(0));
        Near(V(0, 0, 9), l.LineRenderer.GetPosition(1));
        // The guide line has 45 points. Its last point lies 0.55 to the side of the hit point at z
        // = 9.
        Assert.Equal(45, l.LineLightingRender.positionCount);
        Near(V(-0.55f, 0, 9), l.LineLightingRender.GetPosition(44));
        Near(V(0.55f, 0, 9) - V(0, 1, 9) / 45, l.LineLightingRender.GetPosition(43));

        // Releasing the button hides both lines and clears all of their points.
        Input.SetMouseButton(0, false);
        Engine.Step();
        Assert.False(l.LineRenderer.enabled || l.LineLightingRender.enabled);
        Assert.Equal(0, l.LineRenderer.positionCount + l.LineLightingRender.positionCount);
    }
}
