/*
 * Pairs a fixed name with an observable Included flag the UI can toggle.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZenriZo.App.ViewModels;

public sealed partial class CadLayerChoice(string name, bool included) : ObservableObject
{
    public string Name { get; } = name;

    [ObservableProperty] public partial bool Included { get; set; } = included;
}
