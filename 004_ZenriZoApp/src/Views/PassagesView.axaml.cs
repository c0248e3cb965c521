using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class PassagesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against PassagesViewModel.
    /// </summary>
    public PassagesView() => InitializeComponent();
}
