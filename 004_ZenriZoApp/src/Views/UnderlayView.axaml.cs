using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class UnderlayView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against UnderlayViewModel.
    /// </summary>
    public UnderlayView() => InitializeComponent();
}
