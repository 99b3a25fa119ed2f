/*
 * Checks WinRegistry against the real current-user registry. Strings and ints round-trip through
 * it. A value is stored encrypted under a hashed name, and a missing or non-numeric value reads as
 * null or 0.
 */
using Microsoft.Win32;
using UnityEngine;
using Xunit;

public class RegistryTests : SceneTest
{
    /// <summary>
    /// The subkey under HKEY_CURRENT_USER that WinRegistry writes to.
    /// </summary>
    const string Key = @"SOFTWARE\Ixtavel\IxtavelVRFJ";

    static WinRegistry Make() => new GameObject("Registry").AddComponent<WinRegistry>();

    [Fact]
    public void RegistryStringValueStoresTheValueEncryptedUnderAHashedNameForGetStringValue()
    {
        var registry = Make();
        registry.RegistryStringValue("playerName", "Tom");
        Assert.Equal("Tom", registry.GetStringValue("playerName"));
        using (var key = Registry.CurrentUser.OpenSubKey(Key))
        {
            // Nothing is stored under the plain name. The value lives under the name that
            // GamePlayerPrefs.GetHash gives, and the stored text does not contain the plain value.
            Assert.Null(key.GetValue("playerName"));
            var stored = (string)key.GetValue(GamePlayerPrefs.GetHash("playerName"));
            Assert.NotNull(stored);
            Assert.DoesNotContain("Tom", stored);
        }
    }

    [Fact]
    public void IntValuesRoundTripAndMissingOrNonNumericValuesGiveNullAndZero()
    {
        // Deleting the key first means no values are left over from earlier runs. The false
        // argument avoids an exception when the key is absent.
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        var registry = Make();
        Assert.Null(registry.GetStringValue("level"));
        Assert.Equal(0, registry.GetIntValue("level"));
        registry.RegistryIntValue("level", -12);
        Assert.Equal(-12, registry.GetIntValue("level"));
        // Overwriting the name with a non-numeric string makes GetIntValue return 0 rather than
        // throw.
        registry.RegistryStringValue("level", "high");
        Assert.Equal(0, registry.GetIntValue("level"));
    }
}
