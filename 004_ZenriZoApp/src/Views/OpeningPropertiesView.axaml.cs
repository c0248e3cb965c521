using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class OpeningPropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against OpeningPropertiesViewModel.
    /// </summary>
    public OpeningPropertiesView() => InitializeComponent();
}
