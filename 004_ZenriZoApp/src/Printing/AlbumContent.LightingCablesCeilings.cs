/*
 * Builds three printable album reports from a project: a lighting schedule, a cable-design
 * schedule and a ceiling-finish schedule. Each method walks the project's floors and reads only
 * each floor's active variant. It turns the domain calculations into report rows, then returns a
 * Report that pairs a title with column definitions and those rows. The lighting and cable reports
 * begin with heading rows that carry the reference sources, and every report can insert a heading
 * row per floor. Numeric cells stay null where a calculation could not be made.
 */
using System.Globalization;
using System.Linq;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// The three tables of the working album: the <b>light</b> schedule (room area × fixture lumens
/// vs. the reference target), the <b>cable-design</b> schedule (the circuit schedule × the cable
/// calculation, with the capacity, drop, fault and breaking checks), and the <b>ceiling</b>
/// schedule (level or step × finish at its height and area). Every finish label uses the
/// catalogue's own Name; with no catalogue entry the key stands.
public static partial class AlbumContent
{
    /// <summary>
    /// Rooms are listed in current-culture order of their display names. Room outlines are detected
    /// once per floor from the walls in the to-be view and then reused to look up each room.
    /// </summary>
    private static Report LightingTable(Project project)
    {
        var reference = LightingReference.BuiltIn;
        var rows = new List<ReportRow>
        {
            // The reference and its method travel on the report.
            ReportRow.Heading(Strings.LightScope),
            ReportRow.Heading(reference.Source),
            ReportRow.Heading(reference.MethodSource),
        };
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            var variant = floor.Active;
            var outlines = RoomDetection.Detect(variant.Walls, PlanView.ToBe);
            foreach (var room in variant.Rooms.Values.OrderBy(
                         r => RoomPropertiesViewModel.DisplayName(r), StringComparer.CurrentCulture))
            {
                // A null lighting design prints only the disabled label. Otherwise the parameters
                // cell cites a reference-table row for the room type, or the no-target label when
                // there is none, or the design's own target source. It then adds a below-target
                // note when a complete calculation falls short of the target (for example 280 lx
                // against 300 lx), or a not-checked note when the calculation is incomplete or
                // missing.
                var design = room.Lighting;
                var outline = RoomDetection.OutlineOf(room, outlines);
                // A room whose outline is not found among the detected outlines gets no
                // calculation. Its numeric cells are then null, and N and P print as "—".
                var calculation = outline is null
                    ? null
                    : LightingCalculation.Of(variant, room, outline, FixtureCatalog.Of(project),
                        floor.CeilingHeight, CatalogFile.Of(project));
                // The configured working plane, factors and fixture sample, verbatim.
                var parameters = design is null
                    ? Strings.LightDisabled
                    : $"h={design.WorkingPlaneMillimetres} мм; " +
                      $"UF={design.UtilizationFactor?.ToString("0.###", CultureInfo.CurrentCulture) ?? "—"}; " +
                      $"MF={design.MaintenanceFactor?.ToString("0.###", CultureInfo.CurrentCulture) ?? "—"}. " +
                      $"{Strings.LightSampleLumens}: {design.SampleLumens}; " +
                      $"{Strings.LightSampleWatts}: {design.SampleWatts}. " +
                      $"N={calculation?.RequiredCount?.ToString("0", CultureInfo.CurrentCulture) ?? "—"}; " +
                      $"P={calculation?.RequiredWatts?.ToString("0.##", CultureInfo.CurrentCulture) ?? "—"} Вт. " +
                      (design.UseReferenceTarget
                          ? reference.Target(room.Type) is { } target
                              ? $"СП, Л.1/{target.Row}. "
                              : Strings.LightNoTarget
                          : design.TargetSource + ". ") +
                      (calculation?.IsComplete == true
                          ? (calculation.AverageLux < calculation.TargetLux
                              ? Strings.LightBelowTarget
                              : string.Empty)
                          : Strings.LightNotChecked);
                // The cell order must match the seven columns declared below, from room name
                // through to parameters.
                rows.Add(new ReportRow([
                    RoomPropertiesViewModel.DisplayName(room), calculation?.AreaSquareMetres,
                    calculation?.Lumens, calculation?.TargetLux, calculation?.AverageLux,
                    calculation?.RequiredLumens, parameters,
                ]));
            }
        }
        // The number of columns and their order match the row cells above, and the numeric columns
        // are marked CellKind.Number.
        return new(Strings.AlbumLightingSchedule, new[]
        {
            new ReportColumn(Strings.AlbumRoom, 1.2f), new ReportColumn(Strings.LightArea, 0.6f, CellKind.Number),
            new ReportColumn(Strings.LightFlux, 0.8f, CellKind.Number),
            new ReportColumn(Strings.LightTargetColumn, 0.7f, CellKind.Number),
            new ReportColumn(Strings.LightLux, 0.7f, CellKind.Number),
            new ReportColumn(Strings.LightRequired, 0.8f, CellKind.Number), new ReportColumn(Strings.LightParameters, 2f),
        }, rows);
    }

    /// <summary>
    /// Produces one row per electrical-schedule line of each floor's active variant. The cable
    /// calculation is always made, even when the circuit has no design, because the load, capacity
    /// and drop cells read it directly.
    /// </summary>
    private static Report CableDesignTable(Project project)
    {
        var rows = new List<ReportRow>();
        var reference = CableDesignReference.BuiltIn;
        // The reference travels on the report too, method included.
        rows.Add(ReportRow.Heading(Strings.CableScope));
        // The six reference sources are grouped three per heading row and separated by line
        // breaks.
        rows.Add(ReportRow.Heading(reference.CapacitySource + Environment.NewLine
            + reference.TemperatureSource + Environment.NewLine + reference.GroupSource));
        rows.Add(ReportRow.Heading(reference.ProtectionSource + Environment.NewLine
            + reference.DropSource + Environment.NewLine + reference.FaultSource));
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading(floor.Name));
            foreach (var line in ElectricalSchedule.Of(floor.Active))
            {
                var circuit = line.Circuit;
                var calculation = CableCalculation.Of(floor.Active, circuit, line);
                var design = circuit.Design;
                // The installation method is reduced to its short code, and a missing design or an
                // unlisted installation prints "—".
                var method = design?.Installation switch
                {
                    CableInstallation.InsulatedWallA2 => "A2",
                    CableInstallation.ConduitWallB2 => "B2",
                    CableInstallation.DirectWallC => "C",
                    _ => "—",
                };
                // The design's configured values too: the report must not hide the
                // configuration it exists to print.
                var parameters = design is null
                    ? Strings.CableNotConfigured
                    : string.Create(CultureInfo.CurrentCulture,
                        $"{method}; {design.LoadedConductors}; {design.AmbientCelsius} °C; ×{design.BunchedCircuits}; " +
                        $"k={design.AdditionalFactor}; " +
                        $"L={calculation.CalculationLengthMetres?.ToString("0.##", CultureInfo.CurrentCulture) ?? "—"} м; " +
                        $"ΔU0={design.UpstreamDropPercent}%; ΔUlim={design.MaximumDropPercent}%; " +
                        $"Zs={design.LoopImpedanceOhms}; kU={design.FaultVoltageFactor}; " +
                        $"Im={design.MagneticTripMultiplier}×In; " +
                        $"Ikmin={calculation.MinimumFaultAmps?.ToString("0.##", CultureInfo.CurrentCulture) ?? "—"}; " +
                        $"Ikmax={design.ShortCircuitAmps}; Icn={design.BreakingCapacityAmps}");
                // The same verification statements as the designer.
                var verification = new List<string>();
                // An unconfigured circuit gets only the not-configured statement, and none of the
                // checks below run.
                if (design is null)
                {
                    verification.Add(Strings.CableNotConfigured);
                }
                else
                {
                    // The capacity check fails when Iz is below either the breaker rating or the
                    // load current. For example, Iz 25 A with a 32 A breaker is undersized even
                    // when the load is only 20 A.
                    if (calculation.CapacityAmps is null)
                    {
                        verification.Add(Strings.CableUnsupported);
                    }
                    else if (calculation.CapacityAmps < circuit.BreakerAmps ||
                             calculation.CapacityAmps < calculation.LoadAmps)
                    {
                        verification.Add(Strings.CableUndersized);
                    }

                    // The drop check compares the computed percentage with the design's own limit.
                    // A missing drop is reported as not checked instead of passing.
                    if (calculation.VoltageDropPercent is null)
                    {
                        verification.Add(Strings.CableDropNotChecked);
                    }
                    else if (calculation.VoltageDropPercent > design.MaximumDropPercent)
                    {
                        verification.Add(Strings.CableDropExceeded);
                    }

                    // The minimum fault current must reach the magnetic trip current. With a 16 A
                    // breaker and Im = 10, it must be at least 160 A, so 150 A fails. The check is
                    // skipped when no minimum fault current was computed.
                    if (calculation.MinimumFaultAmps is { } fault &&
                        fault < circuit.BreakerAmps * design.MagneticTripMultiplier)
                    {
                        verification.Add(Strings.CableFaultTripFailed);
                    }

                    // The breaking check runs only when a breaking capacity is set above zero, and
                    // fails when the prospective short-circuit current exceeds it.
                    if (design.ShortCircuitAmps > design.BreakingCapacityAmps && design.BreakingCapacityAmps > 0)
                    {
                        verification.Add(Strings.CableBreakingFailed);
                    }

                    // This is added when any fault input is missing: a null minimum fault current,
                    // or a zero short-circuit or breaking current. It can appear alongside the
                    // statements above.
                    if (calculation.MinimumFaultAmps is null || design.ShortCircuitAmps == 0 ||
                        design.BreakingCapacityAmps == 0)
                    {
                        verification.Add(Strings.CableFaultNotChecked);
                    }
                    // The circuit-protection-path statement.
                    var faultVerification = FaultVerification.Of(floor.Active, circuit, calculation);
                    // The protection-path description is added for every configured circuit,
                    // whatever the earlier checks found.
                    verification.Add(CableDesignViewModel.DescribeFault(faultVerification));
                    var protection = design.FaultProtection;
                    // The fault-protection inputs and their two citation lines are printed only
                    // when the design carries them.
                    if (protection is not null)
                    {
                        verification.Add(string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.FaultInputReport,
                            protection.EvaluatedFaultAmps, protection.ClearingSeconds,
                            protection.MaximumDisconnectSeconds, protection.ThermalCoefficient,
                            protection.MaximumLetThroughI2t, protection.ThermalDurationSeconds,
                            protection.EnergyEnvelopeVerified
                                ? Strings.FaultEnvelope
                                : Strings.FaultThermalUnknown));
                        // The citations on the report too.
                        verification.Add(protection.DisconnectSource);
                        verification.Add(protection.ThermalSource);
                    }
                }
                // All verification statements share one cell, joined by line breaks. The section
                // cell is null for an unconfigured circuit.
                rows.Add(new ReportRow([
                    circuit.Name, parameters, design?.Section, calculation.LoadAmps, circuit.BreakerAmps,
                    calculation.CapacityAmps, calculation.VoltageDropPercent,
                    string.Join(Environment.NewLine, verification)]));
            }
        }
        // These eight columns match the order of the row cells above.
        return new(Strings.AlbumCableDesign, new[]
        {
            new ReportColumn(Strings.ElectricalGroup, 1.2f), new ReportColumn(Strings.CableDesignTitle, 2f),
            new ReportColumn(Strings.CableSection, 0.6f, CellKind.Number),
            new ReportColumn(Strings.AlbumCurrentAmps, 0.6f, CellKind.Number),
            new ReportColumn(Strings.AlbumBreakerAmps, 0.6f, CellKind.Number),
            new ReportColumn("Iz, А", 0.6f, CellKind.Number), new ReportColumn("ΔU, %", 0.6f, CellKind.Number),
            new ReportColumn(Strings.AlbumMark, 2.5f),
        }, rows);
    }

    /// <summary>
    /// Rows come from the detected outlines rather than from the room records, so the catalogue is
    /// read once and reused for every finish lookup.
    /// </summary>
    private static Report CeilingTable(Project project)
    {
        var rows = new List<ReportRow>();
        var catalog = CatalogFile.Of(project);
        foreach (var floor in project.Floors)
        {
            // A single-floor project gets no floor heading rows.
            if (project.Floors.Count > 1)
            {
                rows.Add(ReportRow.Heading(floor.Name));
            }

            foreach (var outline in RoomDetection.Detect(floor.Active.Walls, PlanView.ToBe))
            {
                var room = RoomDetection.RecordOf(outline, floor.Active.Rooms.Values);
                // An outline with no matching room record is left out of the schedule.
                if (room is null)
                {
                    continue;
                }

                // The layout splits the room's ceiling into level regions and steps, both measured
                // against the floor's ceiling height.
                var layout = CeilingFinishLayout.OfRoom(
                    floor.Active, room, outline, floor.CeilingHeight, catalog);
                // Each region is labelled with its zone name, or the base label when it has no
                // zone. Its finish falls back from the catalogue name to the raw key and then to
                // the not-chosen label.
                for (var index = 0; index < layout.Regions.Count; index++)
                {
                    var region = layout.Regions[index];
                    rows.Add(new ReportRow([
                        RoomPropertiesViewModel.DisplayName(room), region.Zone?.Name ?? Strings.CeilingBase,
                        region.Height.Millimetres,
                        catalog.Finish(region.Finish)?.Name ?? region.Finish ?? Strings.FinishNotChosen,
                        region.SquareMetres,
                    ]));
                }
                // Step rows follow all of the room's region rows. Each is named after the lower
                // side's zone, and unlike regions it has no not-chosen fallback, so its finish
                // cell can be null.
                for (var index = 0; index < layout.Steps.Count; index++)
                {
                    var step = layout.Steps[index];
                    rows.Add(new ReportRow([
                        RoomPropertiesViewModel.DisplayName(room),
                        Strings.CeilingStep + " · " + (step.Lower.Zone?.Name ?? Strings.CeilingBase),
                        step.Height.Millimetres, catalog.Finish(step.Finish)?.Name ?? step.Finish,
                        step.SquareMetres,
                    ]));
                }
            }
        }
        // The five columns match the row cells, with the level or step height and the area as
        // numbers.
        return new(Strings.AlbumCeilingSchedule, new[]
        {
            new ReportColumn(Strings.AlbumRoom, 1.3f), new ReportColumn(Strings.RoughZone, 1.8f),
            new ReportColumn(Strings.CeilingLevelOrStep, 1f, CellKind.Number), new ReportColumn(Strings.AlbumFinish, 2f),
            new ReportColumn(Strings.AlbumAreaColumn, 1f, CellKind.Number),
        }, rows);
    }
}
