/*
 * Avalonia user control whose content is defined in its markup file.
 */
using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class CheckSettingsPanel : UserControl
{
    public CheckSettingsPanel()
    {
        // Loads the markup; named child controls exist only after this call.
        InitializeComponent();
    }
}
