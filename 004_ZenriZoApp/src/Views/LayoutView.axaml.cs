using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class LayoutView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against LayoutViewModel.
    /// </summary>
    public LayoutView() => InitializeComponent();
}
