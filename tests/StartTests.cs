/*
 * Program.Start returns the admin root with its managers attached and the quality level at its
 * highest. The editor UI is its first child, stretched to fill the root.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void StartBuildsTheEditorUIUnderTheAdminAppRoot()
    {
        GameObject root = Program.Start();

        // The last index in QualitySettings.names is the highest quality level.
        Assert.Equal(QualitySettings.names.Length - 1, QualitySettings.GetQualityLevel());
        Assert.NotNull(root.GetComponent<ResourcesManager>());
        Assert.NotNull(root.GetComponent<XLuaManager>());
        Assert.NotNull(root.GetComponent<DelayTimeexeManager>());
        var ui = (RectTransform)root.transform.GetChild(0);
        Assert.Equal("editorui(Clone)", ui.name);
        Assert.NotNull(ui.GetComponent<SerilizeInfo>());
        // A zero anchored position and a zero size delta leave the UI matching its stretched
        // anchors.
        Assert.Equal(Vector3.zero, ui.anchoredPosition3D);
        Assert.Equal(Vector2.zero, ui.sizeDelta);
    }
}
