using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class NotePropertiesView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against NotePropertiesViewModel.
    /// </summary>
    public NotePropertiesView() => InitializeComponent();
}
