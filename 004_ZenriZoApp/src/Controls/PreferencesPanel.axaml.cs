using Avalonia.Controls;

namespace ZenriZo.App.Controls
{
    public partial class PreferencesPanel : UserControl
    {
        /// <summary>
        /// Bindings resolve at runtime against the inherited DataContext, since compiled bindings
        /// are off.
        /// </summary>
        public PreferencesPanel()
        {
            InitializeComponent(true);
        }
    }
}
