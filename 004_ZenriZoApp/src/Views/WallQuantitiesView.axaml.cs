using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class WallQuantitiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against WallQuantitiesViewModel.
    /// </summary>
    public WallQuantitiesView() => InitializeComponent();
}
