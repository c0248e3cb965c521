/*
 * Prints a floor plan as an album page and builds a report of plan checks. PlanAlbumPage builds
 * the active variant's plan scene in its constructor, which also fixes the orientation, scale and
 * extents that Draw later uses to render the plan and a north mark. PlanChecksReport walks every
 * floor in turn and adds rows for disabled kinds, source notes, kitchen and spatial criteria, and
 * problems found. A reference dictionary is shared across all floors, so each distinct source gets
 * one number, and the list of numbered sources is added after the last floor.
 */
using System.Globalization;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using SkiaSharp;
using ZenriZo.App.Resources;
using ZenriZo.App.Sheets;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Checks;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>One album page: a floor's active plan variant, drawn at a standard scale that fits the
/// paper.</summary>
public sealed class PlanAlbumPage : IAlbumPage
{
    /// <summary>The scales an album page may be printed at, finest first.</summary>
    public static readonly IReadOnlyList<int> StandardScales = [25, 50, 75, 100, 150, 200, 250];

    /// <summary>Diameter of the drawing-north mark, in paper millimetres.</summary>
    private const float NorthArrowSize = 12;

    /// <summary>
    /// Kept only so Draw can read the floor's north angle.
    /// </summary>
    private readonly Floor floor;
    /// <summary>
    /// Reassigned on each pass of the constructor's scale loop; the last build is the scene that
    /// gets drawn.
    /// </summary>
    private readonly PlanSceneBuilder builder;
    /// <summary>
    /// Bounds of the final scene, handed to RenderToPaper as the region of the drawing to place on
    /// paper.
    /// </summary>
    private readonly Aabb extents;

    /// <summary>
    /// Uses the sheet's plan presentation (face: false) and defers to the main constructor.
    /// </summary>
    public PlanAlbumPage(Project project, Floor floor, SheetKind sheet, string title, PaperSize paper)
        : this(
            project,
            floor,
            SheetPresentation.For(sheet, face: false),
            title,
            paper)
    {
    }

    public PlanAlbumPage(Project project, Floor floor, SheetPresentation presentation, string title, PaperSize paper)
    {
        this.floor = floor;
        Title = title;

        // The orientation follows the plan's proportions at the finest scale; then the first standard
        // scale that fits the content area is kept, or the coarsest one if none fits.
        builder = Build(project, floor, presentation, StandardScales[0]);
        // These bounds come from the scale-25 build. Width 12000 and height 8000 give landscape;
        // equal sides also give landscape.
        var plan = builder.Scene.Bounds;

        Format = new PaperFormat(
            paper,
            plan.Width >= plan.Height ? PaperOrientation.Landscape : PaperOrientation.Portrait);
        var area = Album.ContentArea(Format);

        // The scene is rebuilt for each scale because DrawingScale goes into the settings it is
        // built from. ScaleDenominator is set before the check, so if nothing fits, both it and
        // builder stay at 250, the last value.
        foreach (var scale in StandardScales)
        {
            builder = Build(project, floor, presentation, scale);
            ScaleDenominator = scale;
            if (Fits(builder.Scene.Bounds, scale, area))
            {
                break;
            }
        }

        extents = builder.Scene.Bounds;
    }

    private static PlanSceneBuilder Build(Project project, Floor floor, SheetPresentation presentation, int scale)
    {
        // The journal of the floor — of this representation too.
        var plan = new PlanSceneBuilder();
        plan.Show(
            floor.Active,
            presentation,
            floor.CeilingHeight,
            project.Settings with { DrawingScale = scale },
            CatalogFile.Of(project),
            FixtureCatalog.Of(project));
        // Only journal entries for this floor's active variant are shown, and they are drawn at
        // the same scale.
        plan.ShowJournal(project.Control.Journal.Where(entry => entry.Floor == floor.Id && entry.Variant == floor.ActiveVariant), scale);
        plan.CadReference.Show(floor.CadReference);
        return plan;
    }

    /// <summary>Whether the plan at <paramref name="scale"/> fits the page content area.</summary>
    private static bool Fits(Aabb plan, int scale, SKRect area)
    {
        // Bounds divided by the denominator give paper size. A plan 12000 wide at 1:50 is 240;
        // with a content width of 277, 240 <= 277 - 24 = 253, so it fits.
        var width = plan.Width / scale;
        var height = plan.Height / scale;
        // The notes strip is taken from the width only; the height may use the whole content area.
        const float notes = 24;
        return width <= area.Width - notes && height <= area.Height;
    }

    public string Title { get; }

    public PaperFormat Format { get; }

    /// <summary>
    /// Always one of StandardScales, chosen by the constructor's loop.
    /// </summary>
    public int ScaleDenominator { get; }

    /// <summary>The album scale, rendered as the line of the title block.</summary>
    public string Scale => $"1:{ScaleDenominator.ToString(CultureInfo.InvariantCulture)}";

    /// <summary>
    /// The plan at its scale from the top left of the content area; the drawing-north mark stands
    /// in the notes strip beside it.
    /// </summary>
    public void Draw(SKCanvas canvas, SKRect area)
    {
        // The same strip as Fits holds back for notes.
        const float notes = 24;
        // The left part of the area, leaving a 24-wide strip on the right where the north mark
        // goes.
        var plan = SKRect.Create(area.Left, area.Top, area.Width - notes, area.Height);
        CanvasExport.RenderToPaper(canvas, builder.Scene, extents, plan, ScaleDenominator);
        // Centred across the 24-wide strip and 12 below the top edge, so a circle of radius 6
        // spans top+6 to top+18.
        DrawNorthArrow(canvas, new SKPoint(plan.Right + notes / 2, area.Top + NorthArrowSize), floor.NorthAngle);
    }

    /// <summary>Draws the drawing-north mark — a small compass rose turned by the plan's north angle.</summary>
    private static void DrawNorthArrow(SKCanvas canvas, SKPoint centre, double northAngle)
    {
        // Radius of the mark: half of the 12 diameter, which is 6.
        const float size = NorthArrowSize * 0.5f;
        using var stroke = new SKPaint { Color = SKColors.Black, StrokeWidth = 0.25f, Style = SKPaintStyle.Stroke, IsAntialias = true };
        using var fill = new SKPaint { Color = SKColors.Black, IsAntialias = true };
        // Save and Restore wrap the translate and rotate so the canvas transform the caller passed
        // in is left unchanged.
        canvas.Save();
        canvas.Translate(centre.X, centre.Y);
        canvas.DrawCircle(0, 0, size, stroke);

        // The circle is drawn before this rotation; the arrow and the letter are drawn after it,
        // so both turn with the north angle.
        canvas.RotateDegrees((float)northAngle);
        using var arrow = new SKPath();
        // Before rotation the tip is at y = -5.4 (straight up). The two tail points are at ±2.4,
        // 3, and the notch is at 0, 1.2.
        arrow.MoveTo(0, -size + 0.6f);
        arrow.LineTo(size * 0.4f, size * 0.5f);
        arrow.LineTo(0, size * 0.2f);
        arrow.LineTo(-size * 0.4f, size * 0.5f);
        arrow.Close();
        canvas.DrawPath(arrow, fill);
        // Drawn at y = -7, one unit above the top of the circle, and rotated with the arrow.
        AlbumText.Draw(canvas, "С", 0, -size - 1, 2.5f, bold: true, align: SKTextAlign.Center);
        canvas.Restore();
    }
}

/// <summary>The rules and checks report of a project.</summary>
public static class PlanChecksReport
{
    /// <summary>Every floor's active variant through the same checks as the planner: disabled kinds, source
    /// notes, kitchen and spatial criteria and the problems found, with numbered references to their
    /// sources.</summary>
    public static Report Of(Project project)
    {
        var rows = new List<ReportRow>();
        var fixtures = FixtureCatalog.Of(project);
        // Maps source text to its reference label. Ordinal comparison means texts differing only
        // in case get separate numbers.
        var sources = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var floor in project.Floors)
        {
            rows.Add(ReportRow.Heading($"{floor.Name} · {floor.Active.Name}"));
            var variant = floor.Active;
            // Kinds are sorted so the row order is stable. A kind without a source note gets an
            // empty third column.
            foreach (var kind in variant.CheckSettings.Disabled.Order())
            {
                rows.Add(new ReportRow(
                    [
                        Strings.RulesDisabled,
                        ProblemsViewModel.MessageOf(kind),
                        variant.CheckSettings.SourceNotes.GetValueOrDefault(kind) ?? ""
                    ],
                    ReportRowKind.Normal));
            }

            // Lists every note, including those for disabled kinds, so such a kind appears both
            // here and in the disabled rows above.
            foreach (var pair in variant.CheckSettings.SourceNotes.OrderBy(pair => pair.Key))
            {
                rows.Add(new ReportRow(
                    [
                        ProblemsViewModel.MessageOf(pair.Key),
                        Strings.RulesSourceNote,
                        pair.Value
                    ],
                    ReportRowKind.Normal));
            }

            foreach (var criterion in variant.CheckSettings.Kitchens)
            {
                // Evaluated even for disabled criteria; the enabled state only shows up as text in
                // the details cell.
                var result = ErgonomicGeometry.Kitchen(variant, criterion, fixtures, floor.CeilingHeight);
                rows.Add(new ReportRow(
                    [criterion.Name, CheckSettingsViewModel.DescribeKitchen(result) + Environment.NewLine
                        + string.Format(CultureInfo.CurrentCulture, Strings.KitchenCriteriaReport,
                            criterion.MinimumLeg, criterion.MaximumLeg, criterion.MaximumPerimeter, criterion.AllowedIntrusion,
                            criterion.ClearHeight, criterion.Enabled ? Strings.RulesEnabled : Strings.RulesDisabled),
                        criterion.Source],
                    ReportRowKind.Normal));
            }

            foreach (var rule in variant.CheckSettings.SpatialRules)
            {
                // A null measurement, like a missing minimum or maximum, is shown as a dash.
                var measured = ErgonomicGeometry.Measure(variant, rule, fixtures);
                rows.Add(new ReportRow(
                    [rule.Name, CheckSettingsViewModel.MeasureName(rule.Measure) + Environment.NewLine
                        + string.Format(CultureInfo.CurrentCulture, Strings.SpatialCriteriaReport,
                            rule.Minimum?.ToString(CultureInfo.CurrentCulture) ?? "—",
                            rule.Maximum?.ToString(CultureInfo.CurrentCulture) ?? "—",
                            measured?.ToString("0.##", CultureInfo.CurrentCulture) ?? "—",
                            rule.Enabled ? Strings.RulesEnabled : Strings.RulesDisabled),
                        rule.Source],
                    ReportRowKind.Normal));
            }

            var problems = PlanChecks.Run(variant, fixtures, CatalogFile.Of(project), floor.CeilingHeight);
            foreach (var problem in problems)
            {
                // Location has two decimals. The reference uses the variant's source note when
                // there is one, otherwise the kind's default basis.
                rows.Add(new ReportRow(
                    [
                        ProblemsViewModel.Describe(problem),
                        $"{problem.Where.X:0.##};{problem.Where.Y:0.##}",
                        Reference(variant.CheckSettings.SourceNotes.GetValueOrDefault(problem.Kind) ?? CheckSettingsViewModel.DefaultBasis(problem.Kind), sources)
                    ],
                    ReportRowKind.Normal));
            }

            // With no problems, the heading says "none" only if no kinds are disabled; otherwise
            // it shows the count of disabled kinds.
            if (problems.Count == 0)
            {
                rows.Add(ReportRow.Heading(variant.CheckSettings.Disabled.Count == 0
                    ? Strings.ProblemsNone
                    : string.Format(CultureInfo.CurrentCulture, Strings.RulesDisabledHeading, variant.CheckSettings.Disabled.Count)));
            }
        }

        // Legend rows come after all floors: the reference label first, then the full source text.
        foreach (var source in sources)
        {
            rows.Add(new ReportRow([source.Value, source.Key, ""], ReportRowKind.Normal));
        }

        // Three columns, weighted 1.5, 1.8 and 2 for their relative widths.
        return new Report(Strings.RulesTitle, [
            new ReportColumn(Strings.ControlTableName, 1.5f),
            new ReportColumn(Strings.ControlTableDetails, 1.8f),
            new ReportColumn(Strings.ServiceSource, 2)], rows);
    }

    /// <summary>
    /// A blank source returns "" and takes no number. A known source gets its existing label. A new
    /// one is numbered Count + 1: sources A, B, A give 1, 2, 1.
    /// </summary>
    private static string Reference(string source, Dictionary<string, string> references)
    {
        if (string.IsNullOrWhiteSpace(source))
        {
            return "";
        }

        if (references.TryGetValue(source, out var reference))
        {
            return reference;
        }

        reference = string.Format(CultureInfo.CurrentCulture, Strings.RulesSourceNumber, references.Count + 1);
        references.Add(source, reference);
        return reference;
    }
}
