using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CarTests : SceneTest
{
    [Fact]
    public void RunningCarTurnsItsPowersIntoWheelTorques()
    {
        var car = Car();
        int[] lr = null;
        car.SetLeftAndRightCallBack(d => lr = d);
        car.StartFMoveCar();
        car.AddCarPower(30, -20);
        // One default step of 0.02 s also runs exactly one fixed step, because fixedTime 0 plus
        // 0.02 reaches time 0.02.
        Engine.Step();
        Assert.Equal(new[] { 30, -20 }, lr);
        Assert.False(car.NowRg.isKinematic);
        car.AddCarLeftPower(5);
        car.AddCarRightPower(6);
        car.Pause();
        // Powers added while paused must not reach the callback, so lr still holds 30 and -20
        // after this frame.
        Engine.Step();
        Assert.Equal(new[] { 30, -20 }, lr);
        car.Resume();
        Engine.Step();
        // After Resume, the wheel data carries the 5 and 6 that were set during the pause.
        Assert.Equal(new[] { 5, 6 }, car.GetWheelData());
        car.AddCarPower(0, 0);
        car.NowRg.angularVelocity = V(0, 3);
        Engine.Step();
        Assert.Equal(Vector3.zero, car.NowRg.angularVelocity);
        car.transform.eulerAngles = V(10, 30, 5);
        // StopCar must level the 10 and 5 degree tilts while keeping the yaw of 30, make the body
        // kinematic and set a brake torque of 10.
        car.StopCar();
        Near(V(0, 30), car.transform.eulerAngles);
        Assert.True(car.NowRg.isKinematic);
        Assert.Equal(10, car.LeftWheelCollider.brakeTorque);
        string msg = null;
        car.SetSendMsgCallBack(m => msg = m);
        car.SendMsg("hi");
        Assert.Equal("hi", msg);
    }

    [Fact]
    public void ThrusterKeysLiftPushAndTurnTheCarOnlyInWater()
    {
        var car = Car();
        car.gameObject.AddComponent<CarContrlS>().routeCar = car;
        car.StartFMoveCar();
        Input.SetKey(KeyCode.UpArrow, true);
        // Run(0.2) is ten frames of 0.02 s; with no water present the car sinks below -0.1 even
        // with UpArrow held.
        Engine.Run(0.2f);
        float y = car.transform.position.y;
        Assert.True(y < -0.1f);
        Block(V(0), V(50, 50, 50), "sea");
        Engine.Run(2);
        Assert.True(car.transform.position.y > y);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.W, true);
        y = car.transform.position.y;
        Engine.Run(1);
        // With W held, the car must both lose height and move forward past 0.3 on z.
        Assert.True(car.transform.position.y < y && car.transform.position.z > 0.3f);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.D, true);
        Engine.Run(0.5f);
        Assert.True(car.transform.forward.x > 0.02f);
        Input.SetKey(KeyCode.D, false);
        Engine.Step();
        Input.SetKey(KeyCode.A, true);
        Engine.Run(2);
        Assert.True(car.transform.forward.x < -0.02f);
    }

    [Fact]
    public void SensorsReportTheTrackLineTheGroundLineWhatIsAheadAndTheWaterPosition()
    {
        Program.Start();
        var car = Car();
        int[] ai = null, gray = null, water = null;
        car.SetAICameraCallBack(d => ai = d);
        car.SetGrayCallBack(d => gray = (int[])d.Clone());
        car.SetWaterCallBack(d => water = d);
        car.SetScoreTr(new GameObject("group") { transform = { position = V(-1, 0, 2) } }.transform);
        car.SetAICheckDepth(1, 0.5f, 1);
        var line = Block(V(-0.5f, -0.5f, 1), V(0.2f, 0.6f, 4), "checktrack");
        var tree = Block(V(0, 0, 3), V(1, 1, 1), "modelname").AddComponent<CheckName>();
        tree.NowName = "tree";
        // Run(0.04) is two frames, enough for the sensors to report before the asserts.
        Engine.Run(0.04f);
        Assert.Equal(new[] { 98, 70, 28 }, ai);
        Assert.Equal(new[] { 0, 1, 0, 0, 0 }, gray);
        Assert.Equal("tree", car.GetCameraForward());
        // Without a sea block, each water reading is -999.
        Assert.Equal(new[] { -999, -999, -999 }, water);
        line.transform.position = V(-1, -0.5f, 1);
        tree.transform.position = V(0, 0, 7);
        Block(V(0), V(9, 9, 9), "sea");
        Engine.Run(0.04f);
        Assert.Equal(new[] { 127, 127, 0 }, ai);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, gray);
        Assert.Null(car.GetCameraForward());
        Assert.Equal(new[] { 10, 0, -20 }, water);
        line.transform.localScale = V(20, 1, 1);
        Engine.Run(0.04f);
        Assert.Equal(new[] { 127, 0, 127 }, ai);
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, gray);
        // Deactivating the line drops it from every reading, so the camera values and the five
        // gray values all fall to zero.
        line.SetActive(false);
        Engine.Run(0.04f);
        Assert.Equal(new[] { 0, 0, 0 }, ai);
        Assert.Equal(new int[5], gray);
    }

    [Fact]
    public void StoppedCarIsPickedUpDraggedAndDroppedWithTheMouseButNotWhileRunning()
    {
        Program.Start();
        var cam = Camera.main;
        var drag = new GameObject("drag").AddComponent<DragRouteAround>();
        drag.Camera = cam;
        var car = Car();
        car.SetMainCamera(cam);
        var picks = new List<int>();
        car.SetSelectModelCallBack(picks.Add);
        Block(V(0, 0, 0), V(100, 1, 100), "checktrack");
        Engine.Step();
        Click(cam.WorldToScreenPoint(V(0)));
        Assert.True(car.SelectedCar);
        Assert.Equal(car.transform, DragRouteAround.I.TargetTr);
        Assert.Equal(0.5f, car.transform.position.y, 3);
        Input.mousePosition = cam.WorldToScreenPoint(V(3, 0.5f));
        Engine.Step();
        Near(V(3, 0.5f), car.transform.position, 0.01f);
        Input.SetKey(KeyCode.RightArrow, true);
        Engine.Run(0.5f);
        Assert.Equal(10, car.transform.eulerAngles.y, 1);
        Click(cam.WorldToScreenPoint(car.transform.position));
        Assert.False(car.SelectedCar);
        // Clicks while IsRun is true or while the car is running must not pick it, so picks holds
        // only 1 from the first click and 0 from the drop.
        PltManager.I.IsRun = true;
        Click(cam.WorldToScreenPoint(car.transform.position));
        PltManager.I.IsRun = false;
        car.StartFMoveCar();
        Click(cam.WorldToScreenPoint(car.transform.position));
        Assert.False(car.SelectedCar);
        Assert.Equal(new[] { 1, 0 }, picks);
    }

    [Fact]
    public void CarCameraTextureIsMadeOnceUntilReleased()
    {
        var car = Car();
        var tex = car.CarCameraTex(128, 64);
        // A second call with another size gives back the same texture, so its height stays 64.
        Assert.Same(tex, car.CarCameraTex(32, 32));
        Assert.Equal(64, tex.height);
        car.SetCarCameraTex(tex);
        Assert.Same(tex, car.CarCamera.targetTexture);
        car.ReleaseCameraTex();
        Assert.False(car.CarCamera.enabled);
        // After the release, a call with the default size makes a new texture 256 wide.
        Assert.Equal(256, car.CarCameraTex().width);
    }

    [Fact]
    public void TipLoopsForThreeSecondsAndRestartsWhenShownAgain()
    {
        var car = Car();
        var ani = car.HotTip.GetComponent<Animation>();
        ani.clip = new AnimationClip { name = "tip", length = 0.5f };
        car.ShowTip();
        // The second ShowTip at 2 s restarts the three-second loop, so at 4 s the tip still plays,
        // and only 3.1 s after that restart, at 5.1 s, is it stopped and hidden.
        Engine.Run(2);
        Assert.True(ani.isPlaying && car.HotTip.activeSelf);
        car.ShowTip();
        Engine.Run(2);
        Assert.True(ani.isPlaying && car.HotTip.activeSelf);
        Engine.Run(1.1f);
        Assert.False(ani.isPlaying || car.HotTip.activeSelf);
        car.HotTip = null;
        // Calling ShowTip with HotTip null must not throw; the test has no assert after it.
        car.ShowTip();
    }

    [Fact]
    public void PropellerAnimationAimsAtTheLastVerticalAndHorizontalThrust()
    {
        var car = Car();
        var pc = car.gameObject.AddComponent<PropellerController>();
        pc.AniRootTr = new GameObject("ani").transform;
        car.SetPropellerCtrl(pc);
        void Aim(int dir, float power, float z)
        {
            car.SetPropellerPower(dir, power);
            // Each aim gets 0.6 s of frames for the rotation to settle before its z angle is
            // checked to one decimal place.
            Engine.Run(0.6f);
            Assert.Equal(z, pc.AniRootTr.localEulerAngles.z, 1);
        }
        // Direction 0 alone aims at 270; adding direction 2 gives 315, swapping to 3 gives 225,
        // and vertical direction 1 with 3 gives 135. With 1 and then 2 it gives 45; zero power on
        // 1 leaves only 2 at 0, then 3 alone gives 180, and with both powers zero the aim returns
        // to 0.
        Aim(0, 0.2f, 270);
        Aim(2, 30, 315);
        Aim(3, 30, 225);
        Aim(1, 10, 135);
        Aim(2, 5, 45);
        Aim(1, 0, 0);
        Aim(3, 5, 180);
        Aim(3, 0, 0);
    }
}
