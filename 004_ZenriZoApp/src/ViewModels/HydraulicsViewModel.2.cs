/*
 * Holds the hydraulics calculator's bindable state, with commands exposed for the view. The state
 * is which target is sized (one circuit or a whole loop) plus the flow and pipe inputs as text.
 * CommunityToolkit.Mvvm generates a change-notifying property for each [ObservableProperty] field.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.Domain;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// What the hydraulics section sizes — a whole loop, or one circuit.
/// </summary>
public enum HydraulicTarget
{
    Circuit,
    Loop,
}

/// <summary>
/// The hydraulics calculator: what it sizes, the flow and the pipe's inputs.
/// </summary>
public partial class HydraulicsViewModel : ObservableObject
{
    /// <summary>
    /// Fixed two-item list pairing each target with its display text.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<Choice<HydraulicTarget>> targets =
        [new(HydraulicTarget.Circuit, "One circuit"), new(HydraulicTarget.Loop, "A whole loop")];
    [ObservableProperty] private Choice<HydraulicTarget> target;
    /// <summary>
    /// Plain field so FlowLabel can keep a private setter; SetProperty notifies only when the value
    /// changes.
    /// </summary>
    private string flowLabel = "Room heat";
    /// <summary>
    /// Inputs stay raw strings, empty at start, and nothing here parses them.
    /// </summary>
    [ObservableProperty] private string flow = "";
    [ObservableProperty] private string innerDiameter = "";
    [ObservableProperty] private string roughness = "";
    [ObservableProperty] private string density = "";
    [ObservableProperty] private string length = "";
    [ObservableProperty] private string pressureAllowance = "";
    [ObservableProperty] private string circuits = "";
    [ObservableProperty] private string workingHours = "";
    [ObservableProperty] private string groups = "";
    [ObservableProperty] private string efficiency = "";

    public string FlowLabel
    {
        get => flowLabel;
        private set => SetProperty(ref flowLabel, value);
    }

    /// <summary>
    /// Get-only, so each command can be set only during construction.
    /// </summary>
    public IRelayCommand CircuitCommand { get; }
    public IRelayCommand LoopCommand { get; }
    public IRelayCommand ManifoldCommand { get; }
    public IRelayCommand EmitterCommand { get; }
    public IRelayCommand ApplyCommand { get; }
    public IRelayCommand ClearCommand { get; }
}
