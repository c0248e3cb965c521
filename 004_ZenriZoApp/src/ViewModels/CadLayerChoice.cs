using CommunityToolkit.Mvvm.ComponentModel;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// A layer offered by an imported drawing, and whether the import keeps it.
/// </summary>
/// <param name="name">The layer's name, exactly as the file writes it.</param>
/// <param name="included">Whether the import keeps the layer.</param>
public sealed partial class CadLayerChoice(string name, bool included) : ObservableObject
{
    /// <summary>Gets the name of the layer.</summary>
    public string Name { get; } = name;

    /// <summary>Gets or sets a value indicating whether the import keeps the layer.</summary>
    [ObservableProperty]
    private bool included = included;
}
