/*
 * Builds an eight-column hydraulic table from three sources on each floor's active plan: service
 * routes, floor-heating zones in rooms, and hydraulic paths. Routes and zones go through the local
 * AppendRoute, which writes a result row. When a design is attached it also adds headings for the
 * inputs, optional criteria and, for floor heating only, a circuit summary. Paths are written
 * directly, with totals summed over their sections. Within a floor the rows come in order: routes,
 * then zones, then paths.
 */
using System.Globalization;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>Строит ведомость гидравлических расчётов инженерных трасс, водяных тёплых полов и гидравлических путей.</summary>
public static class HydraulicReport
{
    public static Report Of(Project project)
    {
        var rows = new List<ReportRow>
        {
            ReportRow.Heading(Strings.HydraulicScope),
            ReportRow.Heading(
                "DOE-HDBK-1012/3-92; EPA EPANET 2.2 (2020), Darcy–Weisbach / Swamee–Jain / Dunlop")
        };

        foreach (var floor in project.Floors)
        {
            // A route is listed if the calculation supports its system or if it carries its own
            // design, so an unsupported system that has a design still appears.
            foreach (var route in floor.Active.Services.Routes.Where(route =>
                         HydraulicCalculation.Supports(route.System) || route.Hydraulics is not null))
            {
                AppendRoute(floor.Name + " / " + route.Name,
                    HydraulicCalculation.Of(floor.Active, route), route.Hydraulics, false);
            }
            foreach (var room in floor.Active.Rooms.Values)
            {
                // A room with no climate or no floor-heating data yields an empty sequence; a zone
                // is kept if it is a water kind or has a design.
                foreach (var zone in (room.Climate?.FloorHeating ?? [])
                             .Where(zone => zone.Kind == FloorHeatingKind.Water ||
                                            zone.Hydraulics is not null))
                {
                    AppendRoute($"{floor.Name} / {RoomPropertiesViewModel.DisplayName(room)} / {zone.Name}",
                        HydraulicCalculation.Of(zone), zone.Hydraulics, true);
                }
            }
            foreach (var path in floor.Active.Services.HydraulicPaths)
            {
                var result = HydraulicCalculation.Of(floor.Active, path);
                rows.Add(ReportRow.Heading($"{floor.Name} / {path.Name}: {path.Source}"));
                // Flow, diameter and velocity stay null for paths; length and loss are summed only
                // when IsComplete, otherwise those cells are null while outlet pressure and status
                // still show.
                rows.Add(new ReportRow([Strings.HydraulicPath + ": " + path.Name,
                    result.IsComplete ? result.Sections.Sum(section => section.LengthMetres) : null,
                    null, null, null, result.IsComplete ? result.Sections.Sum(
                        section => section.TotalLossKPa) : null, result.OutletPressureKPa, HydraulicsViewModel.Describe(result)]));
            }
        }
        return new Report(Strings.HydraulicHeading, [
            new ReportColumn(Strings.AccessName, 2.4f), new ReportColumn(
                Strings.HydraulicLengthColumn, 0.7f, CellKind.Number),
            new ReportColumn(Strings.HydraulicFlowColumn, 0.7f, CellKind.Number),
            new ReportColumn(Strings.HydraulicDiameterColumn, 0.7f, CellKind.Number),
            new ReportColumn(Strings.HydraulicVelocityColumn, 0.7f, CellKind.Number),
            new ReportColumn(Strings.HydraulicLossColumn, 0.9f, CellKind.Number),
            new ReportColumn(Strings.HydraulicOutletColumn, 0.9f, CellKind.Number),
            new ReportColumn(Strings.HydraulicStatusColumn, 3f)
        ], rows);

        // This local function is declared after the return but captures rows, so it must only run
        // during the loops above; the floor flag enables the circuit summary.
        void AppendRoute(string name, HydraulicEvaluation evaluation,
            HydraulicDesign? design, bool floor)
        {
            // The result may be null, in which case every numeric result cell is null and only the
            // design values and the status text from Describe fill the row.
            var result = evaluation.Result;
            rows.Add(new ReportRow([
                name, result?.LengthMetres, design?.FlowLitresPerMinute,
                design?.InnerDiameterMillimetres, result?.Velocity, result?.TotalLossKPa,
                result?.OutletPressureKPa, HydraulicsViewModel.Describe(evaluation)]));
            // Without a design only the result row is written, because the headings below all read
            // design fields.
            if (design is null) return;
            rows.Add(ReportRow.Heading(string.Format(CultureInfo.CurrentCulture,
                Strings.HydraulicInputs, design.FlowLitresPerMinute,
                design.InnerDiameterMillimetres, design.RoughnessMillimetres,
                design.Density, design.KinematicViscosity,
                design.MinorLossCoefficient, design.ExtraLossKPa, design.Source)));
            // Missing criteria print as a dash through FormatCriterion rather than being left out,
            // so the format string always gets four values.
            if (design.HasCriteria)
            {
                rows.Add(ReportRow.Heading(string.Format(CultureInfo.CurrentCulture,
                    Strings.HydraulicCriteriaReport, HydraulicReport.FormatCriterion(design.MaximumVelocity),
                    HydraulicReport.FormatCriterion(design.MaximumLossKPa), HydraulicReport.FormatCriterion(design.AvailablePressureKPa),
                    HydraulicReport.FormatCriterion(design.RequiredOutletPressureKPa),
                    design.CriteriaSource)));
            }
            // Runs only for floor-heating zones with a circuit length; 3 parallel circuits at 2
            // l/min with an 80 m loop give a total flow of 6 and a length of 240.
            if (floor && design.CircuitLengthMetres is { } loop)
                rows.Add(ReportRow.Heading(string.Format(CultureInfo.CurrentCulture,
                    Strings.HydraulicCircuitSummary, design.ParallelCircuits,
                    design.FlowLitresPerMinute * design.ParallelCircuits,
                    loop * design.ParallelCircuits)));
        }
    }

    /// <summary>
    /// Prints at most three decimals in the current culture, so 1.5 shows as 1.5 or 1,5 depending
    /// on the decimal separator, and null becomes a dash.
    /// </summary>
    internal static string FormatCriterion(decimal? value) => value?.ToString(
        "0.###", CultureInfo.CurrentCulture) ?? "—";
}
