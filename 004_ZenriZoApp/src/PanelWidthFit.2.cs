namespace ZenriZo.App;

/// <summary>Collapses a side panel once, only when its host crosses the fit
/// threshold, and reopens it only if that collapse was width-driven. Widening
/// past the threshold must not reopen a panel the user closed deliberately.</summary>
internal sealed class PanelWidthFit(double minimumWidth, Func<bool> isOpen, Action<bool> setOpen)
{
    private bool collapsedByWidth;

    public void Fit(double previousWidth, double width)
    {
        if (previousWidth >= minimumWidth && width < minimumWidth)
        {
            // Remembers whether the panel was open before collapsing, so widening never reopens a
            // panel the user had closed.
            collapsedByWidth = isOpen();
            setOpen(false);
        }
        else if (previousWidth < minimumWidth && width >= minimumWidth
            && collapsedByWidth)
        {
            // Cleared so a later widening cannot reopen it twice.
            collapsedByWidth = false;
            setOpen(true);
        }
    }
}
