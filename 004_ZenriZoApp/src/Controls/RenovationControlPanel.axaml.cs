/*
 * Sets up a panel whose two lists draw each row with controls built in code rather than markup
 * templates.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain;

namespace ZenriZo.App.Controls;

public partial class RenovationControlPanel : UserControl
{
    public RenovationControlPanel()
    {
        // This must run first because it creates GanttList and ComparisonList, which the next
        // lines assign templates to.
        InitializeComponent();
        GanttList.ItemTemplate = new FuncDataTemplate<GanttRow>((_, _) => BuildGanttRowTemplate());
        ComparisonList.ItemTemplate = new FuncDataTemplate<VariantComparisonRow>((_, _) => (Control)ComparisonRowTemplate.Build(null!));
    }
}
