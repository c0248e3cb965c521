namespace ZenriZo.App;

/// <summary>
/// Closes the panel when the width drops below the minimum width, and reopens it once
/// the width reaches the minimum again, but only if the panel was open when it was closed.
/// </summary>
internal sealed class PanelWidthFit {
  double _minimumWidth;
  readonly Func<bool> _isOpen;
  readonly Action<bool> _setOpen;
  bool collapsedByWidth;

  public PanelWidthFit(double minimumWidth, Func<bool> isOpen, Action<bool> setOpen) {
    _minimumWidth = minimumWidth;
    _isOpen = isOpen;
    _setOpen = setOpen;
  }

  public void Fit(double previousWidth, double width) {
    // Acts only on crossing the minimum, so a panel reopened while narrow stays open.
    if (previousWidth >= _minimumWidth && width < _minimumWidth) {
      // Remember whether it was open, so widening never reopens a panel the user had already
      // closed.
      collapsedByWidth = _isOpen();
      _setOpen(false);
    } else if (previousWidth < _minimumWidth && width >= _minimumWidth && collapsedByWidth) {
      collapsedByWidth = false;
      _setOpen(true);
    }
  }
}
