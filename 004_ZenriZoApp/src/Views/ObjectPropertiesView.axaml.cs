using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class ObjectPropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against ObjectPropertiesViewModel.
    /// </summary>
    public ObjectPropertiesView() => InitializeComponent();
}
