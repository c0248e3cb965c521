using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class EstimateView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against EstimateViewModel, and the work rows use the
    /// main window's estimate line template.
    /// </summary>
    public EstimateView() => InitializeComponent();
}
