/// <summary>
/// A mode written as a class: its delegates run the overridable methods below.
/// </summary>
public class LogicMode : LogicModeBase
{
    public LogicMode()
    {
        beginDelegate = Begin;
        updateDelegate = Update;
        endDelegate = End;
        lateUpdateDelegate = LateUpdate;
    }

    public virtual void Begin(int prevMode)
    {
    }

    public virtual void Update()
    {
    }

    public virtual void LateUpdate()
    {
    }

    public virtual void End(int nextMode)
    {
    }
}
