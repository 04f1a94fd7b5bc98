/// <summary>
/// Layout size. It is nested in UIElement, so elements name it bare and other code names it
/// UIElement.Size.
/// </summary>
public partial class UIElement
{
    public struct Size
    {
        public float width;
        public float height;

        public Size(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        public static bool operator ==(Size a, Size b)
        {
            return a.width == b.width && a.height == b.height;
        }

        public static bool operator !=(Size a, Size b)
        {
            return !(a == b);
        }
    }
}
