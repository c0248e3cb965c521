using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class ElevationView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against ElevationViewModel.
    /// </summary>
    public ElevationView() => InitializeComponent();
}
