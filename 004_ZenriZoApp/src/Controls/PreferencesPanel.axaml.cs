using Avalonia.Controls;

namespace ZenriZo.App.Controls
{
    public partial class PreferencesPanel : UserControl
    {
        /// <summary>
        /// Bindings resolve against the PreferencesViewModel the window sets as DataContext.
        /// </summary>
        public PreferencesPanel()
        {
            InitializeComponent(true);
        }
    }
}
