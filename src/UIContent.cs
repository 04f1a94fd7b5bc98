/// <summary>
/// How content is scaled into the space it is given, as WPF's Viewbox does it.
/// </summary>
public static class UIContent
{
    public enum Stretch
    {
        Uniform,
    }

    public enum StretchDirection
    {
        Both,
    }

    /// <summary>
    /// Returns the x and y scale that fit content into availableSize. An infinite axis follows the
    /// other one; with both infinite the content keeps its own size. Uniform takes the smaller
    /// scale, so a 200x100 image in 100x100 gets 0.5 on both axes. Both lets it grow or shrink.
    /// </summary>
    public static UIElement.Size ComputeScaleFactor(UIElement.Size availableSize, UIElement.Size contentSize, Stretch stretch, StretchDirection stretchDirection)
    {
        float scaleX = 1.0f;
        float scaleY = 1.0f;

        bool constrainedWidth = !float.IsPositiveInfinity(availableSize.width);
        bool constrainedHeight = !float.IsPositiveInfinity(availableSize.height);

        if (constrainedWidth || constrainedHeight)
        {
            scaleX = (contentSize.width == 0.0f) ? 0.0f : availableSize.width / contentSize.width;
            scaleY = (contentSize.height == 0.0f) ? 0.0f : availableSize.height / contentSize.height;

            if (!constrainedWidth)
                scaleX = scaleY;
            else if (!constrainedHeight)
                scaleY = scaleX;
            else
                scaleX = scaleY = (scaleX < scaleY) ? scaleX : scaleY;
        }

        return new UIElement.Size(scaleX, scaleY);
    }
}
