/*
 * Avalonia user control whose layout comes entirely from its XAML markup.
 */
using Avalonia.Controls;
using ZenriZo.App.Resources;

namespace ZenriZo.App.Controls;

public partial class RoughPanel : UserControl
{
    /// <summary>
    /// InitializeComponent loads that markup; without it the panel renders empty.
    /// </summary>
    public RoughPanel() { InitializeComponent(); }
}
