/// <summary>
/// Panel that docks its children to its sides; each element names its side in Dock. Only the
/// side the code uses is declared.
/// </summary>
public class UIDockPanel : UIElement
{
    public enum DockType
    {
        Top,
    }
}
