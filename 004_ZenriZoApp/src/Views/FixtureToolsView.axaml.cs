using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class FixtureToolsView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against FixtureToolsViewModel.
    /// </summary>
    public FixtureToolsView() => InitializeComponent();
}
