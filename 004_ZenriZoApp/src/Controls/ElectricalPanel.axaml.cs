/*
 * Avalonia user control whose content comes from its paired XAML markup.
 */
using Avalonia.Controls;

namespace ZenriZo.App.Controls
{
    public partial class ElectricalPanel : UserControl
    {
        public ElectricalPanel()
        {
            // Loads that markup; named child controls exist only after this call.
            InitializeComponent();
        }
    }
}
