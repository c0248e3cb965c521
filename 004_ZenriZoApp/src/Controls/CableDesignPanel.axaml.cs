using Avalonia;
using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class CableDesignPanel : UserControl
{
    public CableDesignPanel()
    {
        InitializeComponent();
    }
}
