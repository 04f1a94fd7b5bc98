/// <summary>
/// Debug menu mode that sets the menu back to prevMenuMode, the last non-debug menu, on each
/// update.
/// </summary>
public class MenuMode_Debug : MenuLogicMode
{
        
    public override void Begin(int prevMode)
    {
        base.Begin(prevMode);
    }

    public override void Update()
    {
        MenuController.SetMode(prevMenuMode);
    }

    public override void End(int nextMode)
    {
    }

}
