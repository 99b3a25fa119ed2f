/*
 * Checks the labels that CheckName places under the label root for each ScoreCheck. The tests
 * cover the coloured score text, the label's place above the check, and the name, description and
 * position texts shown on press. They also cover the head-text switch, the label's removal when
 * its check is destroyed, and how ElevatorsCheck renames checks as its floor moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LabelTests : SceneTest
{
    readonly Transform root;

    /// <summary>
    /// xUnit builds a new instance for each test. The base constructor has already reset the
    /// engine, so every test starts the program afresh and finds a new label root.
    /// </summary>
    public LabelTests()
    {
        Program.Start();
        root = LabelRoot();
    }

    /// <summary>
    /// CheckName and ScoreCheck sit on one object, and ScoreCheck is wired to the CheckName beside
    /// it. offsetY raises that check's label.
    /// </summary>
    static ScoreCheck Check(int score, string name, string desc, float offsetY = 0)
    {
        var g = new GameObject("check");
        var c = g.AddComponent<CheckName>();
        var s = g.AddComponent<ScoreCheck>();
        s.CheckName = c;
        s.Score = score;
        s.Name = name;
        s.Desc = desc;
        s.ScoreTextOffsetY = offsetY;
        return s;
    }

    /// <summary>
    /// Sends a pointer down or up event straight to the label, with no mouse or raycast involved.
    /// </summary>
    static void Press(Transform label, bool down) => Pointer(label, down ? PointerAction.Down : PointerAction.Up);

    /// <summary>
    /// A text counts as shown when its parent object is active, because the texts are toggled
    /// through their panels.
    /// </summary>
    static bool Shown(Text t) => t.transform.parent.gameObject.activeSelf;

    [Fact]
    public void LabelStandsOverItsCheckShowsNameAndDescriptionWhilePressedAndGoesWithIt()
    {
        var c = Check(5, "N", "D", 1);
        var n = c.CheckName;
        c.transform.position = V(1, 0, 10);
        bool? pressed = null;
        n.PressAction = p => pressed = p;
        Engine.Step();
        var label = root.GetChild(0);
        // A positive score is bold and cyan, with a plus sign and padding spaces.
        Assert.Equal("<color=#00FFFFFF><b> +5 </b></color>", label.GetComponent<Text>().text);
        // A check at y 0 with offset 1 puts its label at 3.5. The move below checks the same rule:
        // y 1 plus 2.5 plus 1 gives 4.5.
        Near(V(1, 3.5f, 10), label.position);
        Assert.False(Shown(n.NameText) || Shown(n.DescText));
        Press(label, true);
        Assert.True(Shown(n.NameText) && Shown(n.DescText) && pressed == true);
        Assert.Equal("N D", n.NameText.text + " " + n.DescText.text);
        // The position text stays hidden because this check has no water or sky set.
        Assert.False(Shown(n.PosText));
        Press(label, false);
        Assert.False(Shown(n.NameText) || pressed.Value);
        c.transform.position = V(-2, 1, 20);
        Engine.Step();
        Near(V(-2, 4.5f, 20), label.position);
        Object.Destroy(c.gameObject);
        // Destroying the check removes its label within a few frames.
        Engine.Run(0.04f);
        Assert.Equal(0, root.childCount);
    }

    [Fact]
    public void ScoreTextShowsTheSignAndAZeroScoreLabelShowsItsNameAtOnceUnderTheHeadTextSwitch()
    {
        var n = Check(0, "N", "").CheckName;
        // A check with ShowTextUI off gets no label, so only one child appears.
        Check(7, "M", "").ShowTextUI = false;
        Engine.Step();
        Assert.Equal(1, root.childCount);
        var label = root.GetChild(0);
        // A zero score gives an empty string. A negative score gives a different colour and keeps
        // its minus sign.
        Assert.Equal("", n.CreateScoreText(0));
        Assert.Equal("<color=#FF0064FF><b> -3 </b></color>", n.CreateScoreText(-3));
        Assert.Equal("", label.GetComponent<Text>().text);
        // Even after a pointer up, the zero-score label shows its name. Its empty description
        // stays hidden.
        Press(label, false);
        Assert.True(Shown(n.NameText) && !Shown(n.DescText));
        // While ActiveHeadText is off, SetShowText(true) cannot show the label. SetShowText(false)
        // hides it in every case.
        PltManager.I.ActiveHeadText = false;
        n.SetShowText(true);
        Assert.False(label.gameObject.activeSelf);
        PltManager.I.ActiveHeadText = true;
        n.SetShowText(true);
        Assert.True(label.gameObject.activeSelf);
        n.SetShowText(false);
        Assert.False(label.gameObject.activeSelf);
    }

    [Fact]
    public void PositionReadoutShowsOnPressOnlyWhileInWaterOrUnderASky()
    {
        var c = Check(5, "N", "D");
        var n = c.CheckName;
        var w = new GameObject("water").AddComponent<WaterCheck>();
        // The readout below is consistent with this offset times ten with the fraction dropped:
        // 3.7 gives 3 and -12.5 gives -12.
        w.transform.position = V(0.37f, 0, -1.25f);
        w.InTrArry = new[] { w.transform };
        c.WaterCheck = w;
        c.WaterCheckTr = w.transform;
        c.SetWaterTr(Block(V(0), V(9, 9, 9), "sea").transform);
        Engine.Run(0.04f);
        var label = root.GetChild(0);
        Press(label, true);
        Assert.True(Shown(n.PosText));
        Assert.Equal("X：3 Y：0 Z：-12", n.PosText.text);
        // At x 20 the water check lies outside the sea block, whose half-size is 4.5. The press
        // then hides the readout and leaves it empty.
        w.transform.position = V(20);
        Engine.Run(0.04f);
        Press(label, true);
        Assert.False(Shown(n.PosText));
        Assert.Equal("", n.PosText.text);
        c.SkyCheck = new GameObject("sky").AddComponent<SkyCheck>();
        // With a sky set, the readout shows even out of water. The check lies 1 above the sky
        // root, which reads as Y 10.
        c.SetSkyTr(new GameObject("skyroot") { transform = { position = V(0, -1) } }.transform);
        Engine.Run(0.04f);
        Press(label, true);
        Assert.Equal("X：0 Y：10 Z：0", n.PosText.text);
        Assert.True(Shown(n.PosText));
    }

    [Fact]
    public void ElevatorMovesItsFloorAndRenamesItsChecksByPosition()
    {
        var names = new[] { new GameObject("a").AddComponent<CheckName>(), new GameObject("b").AddComponent<CheckName>() };
        names[0].NowName = "E";
        var e = new GameObject("elevator").AddComponent<ElevatorsCheck>();
        var floor = e.ElebottomTr = new GameObject("floor").transform;
        e.CheckNames = names;
        // The tests bear out this timeline. The floor stays at 0 until 1 s, moves down until 3 s,
        // stays at -17.5 until 4 s, moves back up until 6 s, and then rests at 0.
        e.StayTime = 1;
        e.MoveTime = 2;
        Engine.Step();
        // The second check's name is built from the first check's NowName. It reads "E-1" at the
        // top, "E-2" at the bottom and "E" while the floor moves.
        Assert.Equal("E-1", names[1].NowName);
        Engine.Run(1.5f);
        Assert.Equal("E", names[1].NowName);
        Assert.InRange(floor.localPosition.y, -17, -1);
        Engine.Run(2);
        Assert.Equal("E-2", names[1].NowName);
        Assert.Equal(-17.5f, floor.localPosition.y);
        Engine.Run(1);
        Assert.Equal("E", names[1].NowName);
        Engine.Run(2);
        Assert.Equal("E-1", names[1].NowName);
        Assert.Equal(0, floor.localPosition.y);
    }
}
