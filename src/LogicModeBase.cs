/// <summary>
/// One mode of a LogicControllerBase, run through its delegates. Any of them may be null.
/// </summary>
public class LogicModeBase
{
    public delegate void BeginDelegate(int prevMode);
    public delegate void UpdateDelegate();
    public delegate void EndDelegate(int nextMode);
    public delegate void LateUpdateDelegate();

    public BeginDelegate beginDelegate;
    public UpdateDelegate updateDelegate;
    public EndDelegate endDelegate;
    public LateUpdateDelegate lateUpdateDelegate;
}
