using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class ExplicationView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against ExplicationViewModel.
    /// </summary>
    public ExplicationView() => InitializeComponent();
}
