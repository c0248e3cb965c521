using Avalonia.Controls;
using Avalonia.Markup.Xaml;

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

    /// <summary>
    /// Loads the XAML for this control.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
