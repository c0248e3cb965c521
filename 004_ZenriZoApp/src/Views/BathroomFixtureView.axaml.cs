using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class BathroomFixtureView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against BathroomFixtureViewModel.
    /// </summary>
    public BathroomFixtureView() => InitializeComponent();
}
