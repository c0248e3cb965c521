using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using ZenriZo.Domain;

namespace ZenriZo.App.Controls;

public partial class RenovationControlPanel : UserControl
{
    /// <summary>
    /// Loads the panel's layout from its paired XAML markup.
    /// </summary>
    public RenovationControlPanel()
    {
        // Call first so markup-defined child controls exist before use.
        InitializeComponent();
    }
}
