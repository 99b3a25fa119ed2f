/*
 * Scoring checkpoints are tested by placing trigger boxes along the x axis, moving one car through
 * them and recording every score callback as a short string. The constructor sends the car's score
 * callback into got and sets PltManager.I.IsRun so that checks accept hits. Each test builds its
 * checks with Check, moves the car with At, Pass or Drive, and then compares the whole ordered
 * list with Expect. An entry is the id, then "+" or "-" for the ok flag, then the score, so
 * "c+100" means check c passed for 100.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class CheckpointTests : SceneTest
{
    /// <summary>
    /// Holds the callbacks in the order they arrive. Expect compares against the full list, so an
    /// extra or a missing callback fails a test.
    /// </summary>
    readonly List<string> got = new List<string>();
    readonly RouteCar car;

    public CheckpointTests()
    {
        Program.Start();
        // The car starts at x -10, clear of every check box, which these tests place between x 0
        // and 25.
        car = Car(-10);
        // The message argument is ignored. Concatenating a null id gives an empty string, which is
        // why the test with no labels expects a bare "+100".
        car.SetReceiveScore((s, id, ok, m) => got.Add(id + (ok ? "+" : "-") + s));
        // Tests that later set IsRun to false rely on hits made during that time not scoring.
        PltManager.I.IsRun = true;
    }

    /// <summary>
    /// Makes a trigger block at x on the given layer and attaches T to it, so T receives trigger
    /// enter and exit rather than collisions.
    /// </summary>
    static T Box<T>(float x, string layer = "Default") where T : Component
    {
        var g = Block(V(x), Vector3.one, layer);
        g.GetComponent<BoxCollider>().isTrigger = true;
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Pairs a CheckName that carries the id used in the score string with the check T on the same
    /// object, and binds T to the shared car.
    /// </summary>
    T Check<T>(string id, float x) where T : ScoreCheck
    {
        var n = Box<CheckName>(x);
        n.NowName = id;
        var c = n.gameObject.AddComponent<T>();
        c.CheckName = n;
        c.RouteCar = car;
        return c;
    }

    /// <summary>
    /// Teleports the car and then steps once, so that trigger events at the new position are
    /// processed before the next move.
    /// </summary>
    void At(float x, float z = 0)
    {
        car.transform.position = V(x, 0, z);
        Engine.Step();
    }

    /// <summary>
    /// Enters the box at x and then leaves to z -10, giving one full crossing of that box.
    /// </summary>
    void Pass(float x)
    {
        At(x);
        At(x, -10);
    }

    /// <summary>
    /// Gives the car real motion, with gravity off and the same value for both power arguments, so
    /// that speed checks have something to measure while Pass teleports the car.
    /// </summary>
    void Drive(float power)
    {
        car.StartFMoveCar();
        car.NowRg.useGravity = false;
        car.AddCarPower(power, power);
    }

    void Expect(params string[] ids) => Assert.Equal(ids, got);

    [Fact]
    public void CrossScoreCheckScoresACarPassingThroughOnceWhileRunningUntilReset()
    {
        var c = Check<CrossScoreCheck>("c", 0);
        var mesh = new GameObject("mesh");
        c.MeshRenders = new[] { mesh };
        Pass(0);
        // A second crossing before Reset adds nothing, and the mesh stays hidden after the first
        // pass.
        Pass(0);
        Assert.False(mesh.activeSelf);
        c.Reset();
        Assert.True(mesh.activeSelf);
        // Entering while IsRun is false, leaving after it is back on, and then making a full pass
        // together add exactly one more callback, a fail.
        PltManager.I.IsRun = false;
        At(0);
        PltManager.I.IsRun = true;
        At(0, -10);
        Pass(0);
        Expect("c+100", "c-100");
    }

    [Fact]
    public void CrossOverScoreCheckFailsTheCarThatTouchesItsTouchCheckFirst()
    {
        var c = Check<CrossOverScoreCheck>("o", 0);
        c.TouchCheck = new[] { Box<TouchCheck>(5) };
        Pass(0);
        c.Reset();
        // Touching the TouchCheck at x 5 before crossing makes the next crossing fail. After
        // Reset, a plain crossing passes again.
        At(5);
        Pass(0);
        c.Reset();
        Pass(0);
        Expect("o+100", "o-100", "o+100");
    }

    [Fact]
    public void GemstoneCheckFailsUntilItsGroupIsFinishedThenPassesOnce()
    {
        var g = Check<GemstoneCheck>("g", 0);
        g.OtherScoreGroup = new ScoreCheck[] { Check<TouchScoreCheck>("k", 5) };
        // While its group member k is unfinished the gemstone fails. Once k scores, the next pass
        // succeeds and the one after that adds nothing.
        Pass(0);
        Pass(5);
        Pass(0);
        Pass(0);
        Expect("g-100", "k+100", "g+100");
    }

    [Fact]
    public void ChecksWithoutANameLabelStillFinishAndScore()
    {
        var n = Check<NetScoreCheck>("n", 0);
        n.ChildCount = 1;
        var t = Check<TouchScoreCheck>("t", 5);
        t.ParentScoreCheck = n;
        var g = Check<GemstoneCheck>("g", 10);
        g.OtherScoreGroup = new ScoreCheck[] { t };
        var gate = Check<TransferGateCheck>("gate", 15);
        gate.TransferKeyScoreCheck = t;
        // With every label removed the checks still finish and score, and each callback has an
        // empty id: t, n (which needs one child), g and the gate.
        n.CheckName = t.CheckName = g.CheckName = gate.CheckName = null;
        Pass(5);
        Pass(10);
        Pass(15);
        Expect("+100", "+100", "+100", "+100");
        Assert.True(n.IsFinish && g.IsFinish && gate.IsFinish);
    }

    [Fact]
    public void CollectionGroundScoresEachPickupThatLandsOnItOnce()
    {
        Check<CollectionGroundCheck>("ground", 0);
        // The pickup starts 3 units above the ground on the pickup layer and has its own Rigidbody
        // and collider. After the car's pass and one second of simulation it is finished and
        // kinematic, giving the first gem+30.
        var p = Check<CollectionCheck>("gem", 0);
        p.transform.position = V(0, 3);
        p.gameObject.layer = LayerMask.NameToLayer("pickup");
        p.Rg = p.gameObject.AddComponent<Rigidbody>();
        p.Cld = p.GetComponent<BoxCollider>();
        p.Score = 30;
        Pass(0);
        Engine.Run(1);
        Assert.True(p.IsFinish && p.Rg.isKinematic);
        // Moving the finished pickup off the ground and back does not score again. Only after
        // Reset, which returns it to height 3, does the next landing give the second gem+30.
        p.transform.position = V(0, 0, 5);
        Engine.Step();
        p.transform.position = V(0);
        Engine.Step();
        p.Reset();
        Assert.Equal(V(0, 3), p.transform.position);
        Engine.Step();
        p.transform.position = V(0);
        Engine.Step();
        Expect("gem+30", "gem+30");
    }

    [Fact]
    public void IntervalSpeedCheckPassesAllGatesCrossedAndFailsASlowCarPartway()
    {
        var c = Check<IntervalSpeedCheck>("i", 0);
        // With Speed 10 and CheckFrameCount 1 across gates at x 5 and 10, a drive at power 5
        // passes and a drive at power 4 fails.
        c.Speed = 10;
        c.CheckFrameCount = 1;
        c.ISpeedArry = new[] { Box<IntervalSpeedItem>(5), Box<IntervalSpeedItem>(10) };
        Drive(5);
        Pass(5);
        Pass(10);
        c.Reset();
        Drive(4);
        Pass(5);
        Pass(10);
        Expect("i+100", "i-100");
    }

    [Fact]
    public void JsqGateTurnsFromAToDAndPassesOnlyAtA()
    {
        var j = Check<JsqTouchCheck>("j", 0);
        j.m_CheckTr = new GameObject("gate").transform;
        j.m_Door = Block(V(0, 0, 50), Vector3.one, "wall");
        var door = j.m_Door.AddComponent<MeshCollider>();
        Engine.Step();
        Pass(0);
        Assert.False(door.enabled);
        j.Reset();
        // About 3.6 s after Reset, m_CheckTr faces straight down (forward.y is -1) and the label
        // reads j_B. The pass then fails and the door collider is enabled again, whereas the first
        // pass at j_A disabled it.
        Engine.Run(3.6f);
        Assert.Equal(-1, j.m_CheckTr.forward.y, 3);
        Pass(0);
        Assert.True(door.enabled);
        j.Reset();
        // After a further 12.5 s the label has come back to j_A.
        Engine.Run(12.5f);
        Assert.Equal("j_A", j.CheckName.NowName);
        Expect("j_A+100", "j_B-100");
    }

    [Fact]
    public void NetScoreCheckScoresOnceAllItsTouchChildrenAreTouched()
    {
        var n = Check<NetScoreCheck>("n", 0);
        n.ChildCount = 2;
        var a = Check<TouchScoreCheck>("a", 5);
        var b = Check<TouchScoreCheck>("b", 10);
        // The layers of check x leave out the car, so the pass at 15 produces nothing. Check b
        // accepts the car through "wheel|car".
        Check<TouchScoreCheck>("x", 15).CheckLayer = "wheel|bullet";
        a.ParentScoreCheck = b.ParentScoreCheck = n;
        b.CheckLayer = "wheel|car";
        Pass(5);
        Pass(15);
        // A repeated touch of a adds nothing. n, which needs two children, reports as soon as b is
        // touched, before b's own callback.
        Pass(5);
        Pass(10);
        Expect("a+100", "n+100", "b+100");
    }

    [Fact]
    public void PigAndSharkPatrolTheirPointsAfterStartRunUntilReset()
    {
        var pig = Check<PigTouchScoreCheck>("pig", 20);
        var shark = Check<SharkTouchCheck>("shark", 25);
        pig.Model = new GameObject("pig");
        shark.Model = new GameObject("shark", typeof(Animation));
        shark.Model.GetComponent<Animation>().clips = new[] { new AnimationClip { name = "run" } };
        pig.MoveTrs = new[] { Block(V(3), Vector3.one, "Default").transform };
        shark.MoveTrs = new[] { Block(V(0, 0, 3), Vector3.one, "Default").transform, Block(V(0), Vector3.one, "Default").transform };
        Engine.Step();
        // StartRun hides the MoveTrs targets and starts each model moving between its points.
        // Reset(true) stops the models where they are and shows the targets again.
        pig.StartRun();
        shark.StartRun();
        Assert.False(pig.MoveTrs[0].gameObject.activeSelf);
        Engine.Run(4.35f);
        Assert.True(pig.Model.transform.position.x > 0.1f);
        // About 4.35 s in, the shark is roughly halfway toward the point at z 3. After 3.4 s more
        // it is heading back toward z 0.
        Assert.InRange(shark.Model.transform.position.z, 1.3f, 1.7f);
        Engine.Run(3.4f);
        Assert.InRange(shark.Model.transform.position.z, 0.3f, 1.2f);
        pig.Reset(true);
        shark.Reset(true);
        var at = pig.Model.transform.position + shark.Model.transform.position;
        Engine.Run(8);
        Assert.Equal(at, pig.Model.transform.position + shark.Model.transform.position);
        Assert.True(pig.MoveTrs[0].gameObject.activeSelf);
    }

    [Fact]
    public void SecretDoorOpensOnTheRightOrderAndAWrongSwitchClearsIt()
    {
        var d = Check<SecretDoorCheck>("d", 0);
        var s = new[] { Box<SecretTouch>(5), Box<SecretTouch>(10), Box<SecretTouch>(15) };
        // The switches carry the values 1, 2 and 3, and the right order is 1 then 2. Touching 3
        // after 1 hides r1 and reports d-0, while redoing 1 and then 2 disables the wall and gives
        // d+100.
        for (int i = 0; i < 3; i++) s[i].Value = i + 1;
        d.SecretTouchs = s;
        d.RealSecretValues = new[] { 1, 2 };
        d.RightSecretObjs = new[] { new GameObject("r1"), new GameObject("r2") };
        d.ShowSecretTrs = new Transform[0];
        var wall = Block(V(0, 0, 50), Vector3.one, "obstacle").GetComponent<BoxCollider>();
        d.ObstacleColliders = new Collider[] { wall };
        Pass(5);
        Assert.True(d.RightSecretObjs[0].activeSelf);
        Pass(15);
        Assert.False(d.RightSecretObjs[0].activeSelf);
        Pass(5);
        Assert.True(d.RightSecretObjs[0].activeSelf && wall.enabled);
        Pass(10);
        Assert.False(wall.enabled);
        Expect("d-0", "d+100");
    }

    [Fact]
    public void SpeedModularCheckJudgesEntryAndExitSpeedOnTheSameScale()
    {
        var s = Check<SpeedModularScoreCheck>("s", 0);
        s.Speed = 10;
        // One Speed value judges both entry and exit: power 4 passes and power 6 fails. With
        // CheckType 2, the same power-6 crossing passes.
        Drive(4);
        Pass(0);
        s.Reset();
        Drive(6);
        Pass(0);
        s.Reset();
        s.CheckType = 2;
        Pass(0);
        Expect("s+100", "s-100", "s+100");
    }

    [Fact]
    public void StayScoreCheckPassesACarThatStaysLongerThanInterTimeInRealTime()
    {
        var s = Check<StayScoreCheck>("st", 0);
        // This test uses real time. Thread.Sleep keeps the car inside for 0.5 s, which is longer
        // than InterTime 0.4, while the immediate Pass fails.
        s.InterTime = 0.4f;
        Pass(0);
        s.Reset();
        At(0);
        Thread.Sleep(500);
        At(0, -10);
        Expect("st-100", "st+100");
    }

    [Fact]
    public void TenonCheckScoresOnceATenonReachesItsSocketWhileRunning()
    {
        var t = Check<TenonCheck>("t", 0);
        var tenon = new GameObject("tenon", typeof(Rigidbody)).transform;
        tenon.GetComponent<Rigidbody>().isKinematic = true;
        tenon.GetComponent<Rigidbody>().useGravity = false;
        tenon.position = V(0, 0, 1);
        t.TenonChecks = new[] { tenon };
        // The tenon starts 1 unit from the socket. Moving it to 0.03 while IsRun is false gives no
        // score until running resumes. Reset puts it back at z 1 and leaves its Rigidbody
        // non-kinematic.
        Engine.Step();
        PltManager.I.IsRun = false;
        tenon.position = V(0, 0, 0.03f);
        Engine.Step();
        PltManager.I.IsRun = true;
        Engine.Run(0.1f);
        t.Reset();
        Assert.Equal(V(0, 0, 1), tenon.position);
        Assert.False(tenon.GetComponent<Rigidbody>().isKinematic);
        // Moving the tenon to 0.06 and then to -0.04 produces the second score.
        tenon.position = V(0, 0, 0.06f);
        Engine.Step();
        tenon.position = V(0, 0, -0.04f);
        Engine.Step();
        Expect("t+100", "t+100");
    }

    [Fact]
    public void TrafficLightPassesOnlyACarThatEntersOnGreen()
    {
        var l = Check<TrafficLightsCrossScoreCheck>("l", 0);
        l.RedObj = new GameObject("red");
        l.GreenObj = new GameObject("green");
        l.YellowObj = new GameObject("yellow");
        // F reads a private float timing field. Clock backdates m_StartTime so the light cycle
        // seems to be that many seconds in, which lets the test jump between phases without
        // waiting.
        float F(string f) => (float)PrivateField<TrafficLightsCrossScoreCheck>(f).GetValue(l);
        void Clock(float seconds)
        {
            PrivateField<TrafficLightsCrossScoreCheck>("m_StartTime").SetValue(l, Time.realtimeSinceStartup - seconds);
            Engine.Step();
        }
        Engine.Step();
        // A pass on red fails under label 61. Entering on green scores 63+100 even though the car
        // leaves on yellow. Right after Reset the pass fails under 63, and the label goes back to
        // 61 once the clock reaches red.
        Pass(0);
        l.Reset();
        Clock(10.5f);
        Assert.True(l.GreenObj.activeSelf && !l.RedObj.activeSelf);
        At(0);
        Clock(F("m_RedTime") + F("m_GreenTime") + 1);
        Assert.True(l.YellowObj.activeSelf && !l.GreenObj.activeSelf);
        At(0, -10);
        l.Reset();
        Pass(0);
        Clock(F("m_RedTime") + F("m_GreenTime") + F("m_YellowTime") + 1);
        Assert.True(l.RedObj.activeSelf && !l.YellowObj.activeSelf);
        Assert.Equal("61", l.CheckName.NowName);
        Expect("61-100", "63+100", "63-100");
    }

    [Fact]
    public void TransferGateScoresOnlyAfterItsKeyAndRunsItsSuccessAction()
    {
        var gate = Check<TransferGateCheck>("gate", 0);
        gate.TransferKeyScoreCheck = Check<TouchScoreCheck>("key", 5);
        gate.m_FinishAction = gate.gameObject.AddComponent<EventAction>();
        bool done = false;
        gate.SetSuccessAction(() => done = true);
        // The gate produces no callback at all and does not run its success action until its key
        // check has scored.
        Pass(0);
        Assert.False(done);
        Pass(5);
        Pass(0);
        Assert.True(done);
        Expect("key+100", "gate+100");
    }

    [Fact]
    public void ChestOpensOnABulletNotTheCarAndResetClosesIt()
    {
        var c = Check<ChestCheck>("chest", 0);
        c.TriggerBox = c.GetComponent<BoxCollider>();
        c.Box = new GameObject("box");
        c.BoxAni = new GameObject("ani");
        c.BoxCoin = new GameObject("coin");
        c.BoxCoin.SetActive(false);
        c.BloomAni = new GameObject("bloom").AddComponent<Animation>();
        c.BloomAni.clip = new AnimationClip { name = "bloom", length = 1 };
        // The car's crossing leaves the chest closed. A kinematic bullet moved into the trigger
        // opens it: the box is hidden, the coin is shown, bloom plays and the trigger is disabled.
        // Nothing reaches the score callback.
        Pass(0);
        Assert.True(c.Box.activeSelf && c.TriggerBox.enabled);
        var bullet = Block(V(0, 0, 9), Vector3.one * 0.1f, "bullet");
        bullet.AddComponent<Rigidbody>().isKinematic = true;
        bullet.transform.position = V(0);
        Engine.Step();
        Assert.True(!c.Box.activeSelf && c.BoxCoin.activeSelf && c.BloomAni.isPlaying && !c.TriggerBox.enabled);
        c.Reset();
        Assert.True(c.Box.activeSelf && !c.BoxAni.activeSelf && !c.BoxCoin.activeSelf && c.TriggerBox.enabled && !c.BloomAni.isPlaying);
        Expect();
    }
}
