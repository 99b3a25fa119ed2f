/// <summary>
/// The platform's shared switches, set by the Lua side and read by the checks and models.
/// </summary>
public class PltManager : SingletonMono<PltManager>
{
    // A learner's program is running: checks score, and models cannot be picked up or dragged.
    public bool IsRun;
    // The head labels over the checks are shown; off hides them all.
    public bool ActiveHeadText = true;
    // 0: a reset model goes back to its home pose; 1: models can be dragged and keep the dragged pose.
    public int DebugMode;
}
