/// <summary>
/// Data of one screen. UIManager calls Init each time the screen opens.
/// </summary>
public class BaseModle
{
    /// <summary>
    /// The base model holds no data, so there is nothing to set up; a screen's own model overrides
    /// this.
    /// </summary>
    public virtual void Init()
    {
    }
}
