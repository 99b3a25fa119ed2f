/*
 * Tests for the gripper, which catches a part between trigger jaws, and the headstock tray, which
 * holds a part falling onto its check. Pickup makes a solid box on the "pickup" layer under its
 * own shelf. Gripper places two 0.4 jaws on each side of the origin, and Tray adds a trigger check
 * with a load point 0.2 up. The tests follow the held part's parent, body and collider through
 * catch, carry, open, unload, drop and clear. Timings show that each jaw callback fires a little
 * over a second after it is called.
 */
using UnityEngine;
using Xunit;

public class GripperTrayTests : SceneTest
{
    /// <summary>
    /// Adds a box collider child of the given cube size, a trigger by default, and puts T on the
    /// same object.
    /// </summary>
    static T Part<T>(string name, Transform parent, Vector3 pos, float size = 1, bool trigger = true) where T : Component
    {
        var box = Child<BoxCollider>(parent, name, pos);
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// GetScoreParent is called while the box is still under its shelf, and later asserts compare
    /// the parent with ScoreParent.
    /// </summary>
    static ScoreCheck Pickup(Vector3 pos, bool gravity)
    {
        var shelf = new GameObject("shelf").transform;
        var p = Part<ScoreCheck>("box", shelf, pos, 1, false);
        p.gameObject.layer = LayerMask.NameToLayer("pickup");
        p.gameObject.AddComponent<Rigidbody>().useGravity = gravity;
        p.GetScoreParent();
        return p;
    }

    /// <summary>
    /// A 1-unit box at the origin reaches x ±0.5, and each 0.4 jaw at x ±0.6 spans 0.4 to 0.8, so
    /// every jaw overlaps it.
    /// </summary>
    static GripperController Gripper()
    {
        var go = new GameObject("gripper", typeof(Animator));
        var g = go.AddComponent<GripperController>();
        g.LoadPointTr = Child<Transform>(g, "load");
        GripperItem Item(float x, float z) => Part<GripperItem>("jaw", go.transform, V(x, 0, z), 0.4f);
        g.GripperRightItems = new[] { Item(0.6f, -0.3f), Item(0.6f, 0.3f) };
        g.GripperLeftItems = new[] { Item(-0.6f, -0.3f), Item(-0.6f, 0.3f) };
        return g;
    }

    [Fact]
    public void GripperCatchesThePartItClosesOnCarriesItAndDropsItAfterOpening()
    {
        var g = Gripper();
        var box = Pickup(Vector3.zero, false);
        Engine.Step();
        bool? caught = null, opened = null;
        // The catch happens within 0.1 seconds: the box moves under the load point and turns
        // kinematic. The callback comes only after about 1.3 seconds.
        g.CloseJz(ok => caught = ok);
        Engine.Run(0.1f);
        Assert.True(g.IsCatch);
        Assert.Same(g.LoadPointTr, box.transform.parent);
        Assert.True(box.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(caught);
        Engine.Run(1.2f);
        Assert.True(caught);

        // A held part moves with the gripper.
        g.transform.position = V(0, 5, 0);
        Assert.Equal(5, box.transform.position.y, 3);
        // The part is still held 0.1 seconds after opening. By 0.3 it is back under its shelf with
        // its collider on and falling, and the callback arrives later.
        g.OpenJz(ok => opened = ok);
        Engine.Run(0.1f);
        Assert.Same(g.LoadPointTr, box.transform.parent);
        Engine.Run(0.2f);
        Assert.False(g.IsCatch);
        Assert.Same(box.ScoreParent, box.transform.parent);
        Assert.True(box.GetComponent<Collider>().enabled);
        Assert.True(box.transform.position.y < 5);
        Assert.Null(opened);
        Engine.Run(1);
        Assert.True(opened);
    }

    [Fact]
    public void CloseJzCatchesNothingWhenASideIsShortOrThePartComesAfterTheClose()
    {
        var g = Gripper();
        // Only two jaws per side touch the box, so requiring three makes the catch fail.
        g.SuccessLNum = 3;
        var box = Pickup(Vector3.zero, false);
        Engine.Step();
        bool? caught = null;
        g.CloseJz(ok => caught = ok);
        Engine.Run(1.3f);
        Assert.False(caught);

        g.SuccessLNum = 2;
        // The box is out of reach while the jaws close, and bringing it back afterwards does not
        // catch it.
        box.transform.position = V(0, 9, 0);
        g.CloseJz(ok => caught = ok);
        Engine.Run(1.3f);
        box.transform.position = Vector3.zero;
        Engine.Run(0.1f);
        Assert.False(caught);
        Assert.False(g.IsCatch);
        Assert.Same(box.ScoreParent, box.transform.parent);
    }

    [Fact]
    public void UnLoadPutsTheHeldPartBackUnderItsParentWithoutGravity()
    {
        var g = Gripper();
        var box = Pickup(Vector3.zero, false);
        Engine.Step();
        g.CloseJz(null);
        Engine.Run(0.1f);
        // UnLoad returns the part to its parent as a normal body, neither kinematic nor using
        // gravity.
        g.UnLoad();
        var rg = box.GetComponent<Rigidbody>();
        Assert.Same(box.ScoreParent, box.transform.parent);
        Assert.False(rg.isKinematic || rg.useGravity);
        Assert.True(box.GetComponent<Collider>().enabled);
    }

    /// <summary>
    /// The tray's check is a trigger at its origin, and held parts sit at the add point 0.2 above
    /// it.
    /// </summary>
    static HeadstockController Tray()
    {
        var go = new GameObject("tray", typeof(Animator));
        var h = go.AddComponent<HeadstockController>();
        h.animator = go.GetComponent<Animator>();
        h.HstockCheck = Part<HeadstockCheck>("check", go.transform, Vector3.zero);
        h.AddPosTr = Child<Transform>(h, "add", V(0, 0.2f));
        return h;
    }

    [Fact]
    public void TrayHoldsTheFallingPartUntilOpenDropsItAndCloseReArmsIt()
    {
        var h = Tray();
        // The falling box ends up under the check, snapped to y 0.2, and it moves with the tray.
        var box = Pickup(V(0, 2, 0), true);
        Engine.Run(1);
        Assert.Same(h.HstockCheck.transform, box.transform.parent);
        Assert.Equal(V(0, 0.2f, 0), box.transform.position);
        h.transform.position = V(3, 0, 0);
        Assert.Equal(V(3, 0.2f, 0), box.transform.position);

        // Open lets go between 0.9 and 1.1 seconds. The part then falls freely and the check holds
        // nothing.
        h.Open();
        Engine.Run(0.9f);
        Assert.Same(h.HstockCheck.transform, box.transform.parent);
        Engine.Run(0.2f);
        Assert.Same(box.ScoreParent, box.transform.parent);
        Engine.Run(1);
        Assert.True(box.transform.position.y < -2);
        Assert.Null(h.HstockCheck.NowPickUpObj);

        // Right after Close, a part that falls in within half a second is not held. One dropped
        // after a further 0.6 seconds is held again.
        h.Close();
        Pickup(V(3, 1.2f, 0), true);
        Engine.Run(0.5f);
        Assert.Null(h.HstockCheck.NowPickUpObj);
        Engine.Run(0.6f);
        var next = Pickup(V(3, 2, 0), true);
        Engine.Run(1);
        Assert.Same(h.HstockCheck.transform, next.transform.parent);
    }

    [Fact]
    public void ClearReturnsTheHeldPartToItsParentWithoutDroppingIt()
    {
        var h = Tray();
        var box = Pickup(V(0, 2, 0), true);
        Engine.Run(1);
        // Clear hands the part back to its parent where it is, so it stays at 0.2 and the check
        // holds nothing.
        h.Clear();
        Engine.Run(1);
        Assert.Same(box.ScoreParent, box.transform.parent);
        Assert.Equal(V(0, 0.2f, 0), box.transform.position);
        Assert.Null(h.HstockCheck.NowPickUpObj);
    }
}
