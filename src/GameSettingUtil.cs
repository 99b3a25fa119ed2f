/// <summary>
/// Settings of the running game shared by its managers.
/// </summary>
public static class GameSettingUtil
{
    // The native browser is unloaded at quit only while this is true.
    public static bool CanQuit = true;
}
