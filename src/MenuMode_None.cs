/// <summary>
/// Menu mode with empty methods whose Begin skips the base call, so prevMenuMode stays unchanged.
/// </summary>
public class MenuMode_None : MenuLogicMode
{
    public override void Begin(int prevMode)
    {
        //do nothing
    }

    public override void Update()
    {
      
    }

    public override void End(int nextMode)
    {
         
    }
}
