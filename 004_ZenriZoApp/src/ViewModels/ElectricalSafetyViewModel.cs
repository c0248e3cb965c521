/*
 * Edits the protective-measure declaration of one electrical circuit. Show copies the circuit's
 * declaration, or default values when it has none, into bindable properties. The Apply command
 * builds a declaration from those properties, validates it and writes it to the plan through the
 * editor context as one undoable edit. Apply writes nothing until Show has stored a circuit id.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Electrical-safety declaration of the selected circuit. The declaration is
/// enabled when the circuit already carries one.
/// </summary>
public sealed partial class ElectricalSafetyViewModel : ObservableObject {
  private readonly EditorContext context;
  /// <summary>
  /// Null when no circuit is shown, in which case Apply returns without writing.
  /// </summary>
  private CircuitId? circuitId;

  public ElectricalSafetyViewModel(EditorContext context) {
    this.context = context;
    Measures = [
        new(ElectricalProtectiveMeasure.AutomaticDisconnection, Strings.BathAutomatic),
        new(ElectricalProtectiveMeasure.Selv, Strings.BathSelv),
        new(ElectricalProtectiveMeasure.Separation, Strings.BathSeparation),
    ];
  }

  public IReadOnlyList<Choice<ElectricalProtectiveMeasure>> Measures { get; }

  /// <summary>Whether a circuit is loaded to declare.</summary>
  public bool IsAvailable => circuitId is not null;

  [ObservableProperty] private bool enabled;
  [ObservableProperty] private Choice<ElectricalProtectiveMeasure>? measure;
  [ObservableProperty] private bool? neutralDisconnection;
  [ObservableProperty] private bool? protectiveEarth;
  [ObservableProperty] private bool? specialMeasureVerified;
  [ObservableProperty] private bool? rcdCompatible;
  [ObservableProperty] private string evidence = "";
  [ObservableProperty] public partial string? Error { get; private set; }

  public void Show(ElectricalCircuit? circuit) {
    circuitId = circuit?.Id;
    var safety = circuit?.Safety ?? new ElectricalSafety();
    // Enabled only records whether a declaration exists; the fields below still get default
    // values, so switching it on starts from those defaults.
    Enabled = circuit?.Safety != null;
    // First throws if the stored measure matches none of the three choices in Measures.
    Measure = Measures.First(c => c.Value == safety.Measure);
    NeutralDisconnection = safety.NeutralDisconnection;
    ProtectiveEarth = safety.ProtectiveEarth;
    SpecialMeasureVerified = safety.SpecialMeasureVerified;
    RcdCompatible = safety.RcdCompatible;
    Evidence = safety.Evidence;
    Error = null;
    // IsAvailable is computed from circuitId rather than generated, so its change must be raised
    // by hand.
    OnPropertyChanged("IsAvailable");
  }

  /// <summary>
  /// Stores the declaration on the selected circuit, or removes it when the
  /// declaration is disabled. An invalid declaration is refused with a
  /// message and nothing is written.
  /// </summary>
  [RelayCommand]
  private void Apply() {
    if (circuitId is not { } id) {
      return;
    }
    // A disabled declaration becomes null, which clears Safety on the circuit; the null also fails
    // the pattern below, so removal skips validation.
    ElectricalSafety? safety = Enabled
        ? new ElectricalSafety {
            Measure = Measure?.Value ?? ElectricalProtectiveMeasure.AutomaticDisconnection,
            NeutralDisconnection = NeutralDisconnection,
            ProtectiveEarth = ProtectiveEarth,
            SpecialMeasureVerified = SpecialMeasureVerified,
            RcdCompatible = RcdCompatible,
            Evidence = Evidence.Trim()
          }
        : null;
    if (safety is { IsValid: false }) {
      Error = Strings.BathInvalid;
      return;
    }
    if (!AppLog.Run(
            "Edit electrical protective measure",
            () => context.Document.EditPlan(
                plan => plan with {
                  Electrical = plan.Electrical with {
                    Circuits = plan.Electrical.Circuits.SetItem(
                        id,
                        plan.Electrical.Circuits[id] with {Safety = safety})
                  }
                },
                Strings.UndoBathroom))) {
      // AppLog.Run returned false, so the edit did not complete and the error replaces any earlier
      // message.
      Error = Strings.OperationFailed;
      return;
    }
    Error = null;
  }
}
