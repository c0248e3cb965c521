using System.Text.Json.Serialization;

namespace ZenriZo.Domain.Model;

public sealed partial record HydraulicDesign
{
    /// <summary>
    /// True when at least one acceptance criterion is set: a maximum velocity, a maximum loss or a
    /// required outlet pressure. The available pressure is an input, not a criterion.
    /// </summary>
    [JsonIgnore]
    public bool HasCriteria =>
        MaximumVelocity is not null || MaximumLossKPa is not null || RequiredOutletPressureKPa is not null;
}
