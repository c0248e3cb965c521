using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class ProblemsView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against ProblemsViewModel.
    /// </summary>
    public ProblemsView() => InitializeComponent();
}
