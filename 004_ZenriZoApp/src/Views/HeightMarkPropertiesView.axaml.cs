using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class HeightMarkPropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against HeightMarkPropertiesViewModel.
    /// </summary>
    public HeightMarkPropertiesView() => InitializeComponent();
}
