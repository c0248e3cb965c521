using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class SurveyToolsView : UserControl
{
    /// <summary>
    /// Loads the markup; the bindings resolve against SurveyToolsViewModel.
    /// </summary>
    public SurveyToolsView() => InitializeComponent();
}
