using XLua;

/// <summary>
/// Owns the Lua environment that the Lua side of the program runs in.
/// </summary>
public class XLuaManager : SingletonMono<XLuaManager>
{
    public LuaEnv LuaEnv { get; private set; }

    public void Init()
    {
        if (LuaEnv == null)
        {
            LuaEnv = new LuaEnv();
        }
    }

    protected override void OnDestroy()
    {
        if (LuaEnv != null)
        {
            LuaEnv.Dispose();
            LuaEnv = null;
        }
        base.OnDestroy();
    }
}
