/*
 * Tests for finish actions, which a check runs when it is finished and which undo their effect on
 * reset. A TenonCheck drives a MoveAction that slides a door to its target over time. An
 * AnimationAction plays or stops its clip by mode. An EventAction calls its finish callback, and a
 * UAVBulletAction adds bullets to the drone of its check's car.
 */
using UnityEngine;
using Xunit;

public class FinishActionTests : SceneTest
{
    [Fact]
    public void FinishedCheckMovesItsDoorAndTheCheckResetPutsItBack()
    {
        var tenon = new GameObject("tenon").transform;
        tenon.position = V(0, 0, 1);
        var check = new GameObject("check").AddComponent<TenonCheck>();
        check.TenonChecks = new[] { tenon };
        var door = new GameObject("door").transform;
        var move = check.gameObject.AddComponent<MoveAction>();
        move.m_MoveTrs = new[] { door };
        move.m_MoveTargetLocalPos = new[] { V(0, 2) };
        // The check only watches its tenon while PltManager.I.IsRun is set. Moving the tenon
        // finishes it and starts the door's move.
        check.m_FinishAction = move;
        PltManager.I.IsRun = true;
        Engine.Step();
        tenon.position = V(0);
        // The door is about halfway after 0.3 seconds and at its target by 0.6. Reset puts it back
        // at once.
        Engine.Run(0.3f);
        Assert.InRange(door.localPosition.y, 0.5f, 1.5f);
        Engine.Run(0.3f);
        Assert.Equal(V(0, 2), door.localPosition);
        check.Reset();
        Assert.Equal(V(0), door.localPosition);
    }

    /// <summary>
    /// Sets the action's private fields by reflection: the clip's Animation, a looping wrap mode,
    /// the play mode and one object to hide.
    /// </summary>
    static Animation Anim(int mode, GameObject hide)
    {
        var a = new GameObject("action").AddComponent<AnimationAction>();
        var ani = a.gameObject.AddComponent<Animation>();
        ani.clip = new AnimationClip { name = "open", length = 1 };
        void Set(string f, object v) => PrivateField<AnimationAction>(f).SetValue(a, v);
        Set("m_Animation", ani);
        Set("mode", WrapMode.Loop);
        Set("m_AniMode", mode);
        Set("m_ExeHideObjs", new[] { hide });
        return ani;
    }

    [Fact]
    public void AnimationActionPlaysOrStopsOnExeAndResetDoesTheOpposite()
    {
        var hide = new GameObject("hide");
        // Mode 1 plays on Exe and stops on Reset, and mode 2 does the reverse. Both hide the
        // object on Exe, and Reset shows it again.
        Animation play = Anim(1, hide), stop = Anim(2, hide);
        play.GetComponent<AnimationAction>().Exe();
        Assert.True(play.isPlaying && play.wrapMode == WrapMode.Loop && !hide.activeSelf);
        play.GetComponent<AnimationAction>().Reset();
        Assert.True(!play.isPlaying && hide.activeSelf);
        stop.GetComponent<AnimationAction>().Reset();
        Assert.True(stop.isPlaying);
        stop.GetComponent<AnimationAction>().Exe();
        Assert.True(!stop.isPlaying && !hide.activeSelf);
    }

    [Fact]
    public void EventActionSignalsAndUAVBulletActionArmsTheCarsDroneOnExeOnly()
    {
        var ev = new GameObject("event").AddComponent<EventAction>();
        // Exe before a finish callback is set does nothing. Afterwards it calls it once, and Reset
        // does not.
        ev.Exe();
        int n = 0;
        ev.SetFinishAction(() => n++);
        ev.Exe();
        ev.Reset();
        Assert.Equal(1, n);
        var check = new GameObject("check").AddComponent<ScoreCheck>();
        var bullets = check.gameObject.AddComponent<UAVBulletAction>();
        bullets.SCheck = check;
        bullets.BulletCount = 2;
        // Exe without a car, and with a car but no drone, adds nothing. Each of the two later
        // calls adds BulletCount 2, giving 4, and Reset keeps them.
        bullets.Exe();
        check.RouteCar = Car();
        bullets.Exe();
        var uav = new GameObject("uav", typeof(Rigidbody)).AddComponent<UAVController>();
        check.RouteCar.SetUavCtrl(uav);
        bullets.Exe();
        bullets.Exe();
        bullets.Reset();
        Assert.Equal(4, uav.BulletCount);
    }
}
