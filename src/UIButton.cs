/// <summary>
/// A control the menus find by name and hook through onClickEvent and onReleaseEvent.
/// </summary>
public class UIButton : UIControl
{
}
