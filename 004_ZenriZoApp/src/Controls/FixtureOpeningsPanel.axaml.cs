/*
 * Avalonia user control whose content is defined in its paired markup.
 */
using Avalonia.Controls;

namespace ZenriZo.App.Controls;

public partial class FixtureOpeningsPanel : UserControl
{
    public FixtureOpeningsPanel()
    {
        // Builds the control's content from that markup.
        InitializeComponent();
    }
}
