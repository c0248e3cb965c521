using Avalonia.Controls;

namespace ZenriZo.App.Controls;

/// <summary>
/// Control for editing lighting design settings.
/// </summary>
public partial class LightingDesignPanel : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LightingDesignPanel"/> class.
    /// </summary>
    public LightingDesignPanel()
    {
        // The XAML must be loaded here before any bindings resolve; without it the panel stays
        // empty and none of the lighting fields appear.
        InitializeComponent();
    }
}
