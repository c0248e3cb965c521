using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class FixturePropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against FixturePropertiesViewModel.
    /// </summary>
    public FixturePropertiesView() => InitializeComponent();
}
