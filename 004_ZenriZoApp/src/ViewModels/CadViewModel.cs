/*
 * Holds one CAD drawing, which is either pending (just read and not yet committed) or the current
 * floor's stored reference, and mirrors its settings into editable text fields. Refresh reloads
 * those fields from the stored reference only when the document, floor or reference has changed
 * and nothing is pending, while Load and SetDrawing fill the pending slot. Draft parses the fields
 * into a CadReference that ApplyReference commits and ConvertWalls turns into walls off the UI
 * thread. Long operations capture the document first and discard their result if it changed
 * meanwhile; exports write a temporary sibling file and then move it over the target.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using ZenriZo.Export;

namespace ZenriZo.App.ViewModels;

/// <summary>Imports CAD geometry as a scale-calibrated drawing reference, converts its lines to walls and exports DXF.</summary>
public sealed partial class CadViewModel : ObservableObject
{
    private readonly EditorContext editor;
    private readonly AppPaths appPaths;
    private ProjectDocument Document => editor.Document;

    public CadViewModel(EditorContext context, AppPaths paths)
    {
        editor = context;
        appPaths = paths;
        // Each unit value is millimetres per drawing unit; picking one writes it into Scale
        // through OnUnitChanged, so inches gives a scale of 25.4.
        Units =
        [
            new Choice<decimal>(decimal.One, Strings.CadMillimetres),
            new Choice<decimal>(10m, Strings.CadCentimetres),
            new Choice<decimal>(1000m, Strings.CadMetres),
            new Choice<decimal>(25.4m, Strings.CadInches),
            new Choice<decimal>(304.8m, Strings.CadFeet)
        ];
    }

    public IReadOnlyList<Choice<decimal>> Units { get; }

    [ObservableProperty] public partial IReadOnlyList<CadLayerChoice> Layers { get; private set; } = [];
    [ObservableProperty] public partial Choice<decimal>? Unit { get; set; }
    [ObservableProperty] public partial string Scale { get; set; } = "";
    [ObservableProperty] public partial string OriginX { get; set; } = "0";
    [ObservableProperty] public partial string OriginY { get; set; } = "0";
    [ObservableProperty] public partial string Opacity { get; set; } = "0.5";
    [ObservableProperty] public partial bool Visible { get; set; } = true;
    [ObservableProperty] public partial bool ProjectToPlane { get; set; }
    [ObservableProperty] public partial bool ApproximateCurves { get; set; }
    [ObservableProperty] public partial string Thickness { get; set; } = "200";
    [ObservableProperty] public partial string Summary { get; private set; } = "";
    [ObservableProperty] public partial string Diagnostics { get; private set; } = "";
    [ObservableProperty] public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string? Error { get; private set; }
    /// <summary>
    /// HasDrawing is computed, so Refresh and SetDrawing raise its change notification by hand.
    /// </summary>
    public bool HasDrawing => pending is not null || Document.Project.Floor(Document.Floor).CadReference is not null;
    /// <summary>
    /// A pending drawing wins over the stored one, so Describe and Draft work on a freshly loaded
    /// file before it is applied.
    /// </summary>
    private CadDrawing? Drawing => pending?.Drawing ?? Document.Project.Floor(Document.Floor).CadReference?.Drawing;
    /// <summary>
    /// Records the document and floor the drawing was loaded for, plus the raw file bytes that
    /// become an attachment when it is applied.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, CadDrawing Drawing, byte[] Source)? pending;
    /// <summary>
    /// Snapshot of what was last copied into the fields; comparing against it keeps Refresh from
    /// overwriting the user's unsaved edits when nothing changed.
    /// </summary>
    private (ProjectDocument Document, FloorId Floor, CadReference? Reference)? shown;

    public void Refresh()
    {
        var existing = Document.Project.Floor(Document.Floor).CadReference;
        var captured = (Document, Document.Floor, existing);
        // Drops a pending drawing once the user switches document or floor, so it cannot be
        // applied to a floor it was not loaded for.
        if (pending is { } uncommitted && (!ReferenceEquals(uncommitted.Document, Document) || uncommitted.Floor != Document.Floor))
            pending = null;
        if (shown is null || !ReferenceEquals(shown.Value.Document, captured.Document)
            || shown.Value.Floor != captured.Floor || shown.Value.Reference != captured.existing)
        {
            // While a drawing is pending, the fields belong to it. shown is left stale so the
            // first Refresh after pending clears reloads from the stored reference.
            if (pending is null)
            {
                shown = captured;
                Layers = existing is null
                    ? []
                    : [.. existing.Drawing.Layers.Select(layer => new CadLayerChoice(layer, !existing.HiddenLayers.Contains(layer)))];
                // Shows up to six decimals in the user's culture, so 25.4 appears as "25,4" where
                // the comma is the decimal separator.
                Scale = existing?.MillimetresPerUnit.ToString("0.######", CultureInfo.CurrentCulture) ?? "";
                OriginX = existing?.Origin.X.ToString(CultureInfo.CurrentCulture) ?? "0";
                OriginY = existing?.Origin.Y.ToString(CultureInfo.CurrentCulture) ?? "0";
                Opacity = existing?.Opacity.ToString("0.##", CultureInfo.CurrentCulture) ?? "0.5";
                Visible = existing?.IsVisible ?? true;
                ProjectToPlane = existing?.ProjectToPlane ?? false;
            }
        }
        Describe();
        OnPropertyChanged(nameof(HasDrawing));
    }

    private void Describe()
    {
        var drawing = Drawing;
        Summary = drawing is null
            ? Strings.CadNoDrawing
            : string.Format(CultureInfo.CurrentCulture, Strings.CadSummary, drawing.SourceName, drawing.Units,
                drawing.Strokes.Length, drawing.Labels.Length, drawing.Warnings.Length);
        Diagnostics = drawing is null ? "" : string.Join(Environment.NewLine, drawing.Warnings);
    }

    [RelayCommand]
    private async Task Load()
    {
        // The Busy flag stops a second load or conversion from overlapping a running one.
        if (Busy) return;
        // Document and floor are captured before the picker and the read, then compared afterwards
        // to detect a switch while waiting.
        var captured = Document;
        var floor = Document.Floor;
        var path = await editor.Shell.PickCadToOpen();
        if (path is null) return;
        Busy = true;
        Error = null;
        try
        {
            var (drawing, source) = await CadWorker.ReadAsync(path, appPaths.CadJobs);
            if (!ReferenceEquals(captured, Document) || floor != Document.Floor)
            {
                Error = Strings.AccessDrawingChanged;
                AppLog.Warning("CAD import target changed during reading");
                return;
            }
            SetDrawing(drawing, source);
        }
        catch (Exception error)
        {
            AppLog.Error(error, "Cannot load CAD drawing");
            Error = Strings.CadLoadFailed;
        }
        finally { Busy = false; }
    }

    public void SetDrawing(CadDrawing drawing, byte[] source)
    {
        // Rejects an invalid drawing or a source larger than 16 MiB (16,777,216 bytes); when
        // called from Load, the exception becomes the load-failed error.
        if (!drawing.IsValid || source.Length > 16L * 1024 * 1024)
            throw new InvalidDataException("CAD pending input is invalid.");
        pending = (Document, Document.Floor, drawing, source);
        Layers = [.. drawing.Layers.Select(layer => new CadLayerChoice(layer, !drawing.InitiallyHiddenLayers.Contains(layer)))];
        // Clears the unit so an earlier unit choice cannot override the suggested scale; with no
        // suggestion Scale stays empty and Draft fails until one is typed.
        Unit = null;
        Scale = drawing.SuggestedMillimetresPerUnit?.ToString(CultureInfo.CurrentCulture) ?? "";
        OriginX = "0";
        OriginY = "0";
        Visible = true;
        Opacity = "0.5";
        ProjectToPlane = false;
        Describe();
        OnPropertyChanged(nameof(HasDrawing));
    }

    private CadReference? Draft()
    {
        var drawing = Drawing;
        // If any one field fails to parse, the whole draft is rejected and Invalid sets the error.
        if (drawing is null || FurnitureAccessInput.Parse(Scale) is not { } scale
            || FurnitureAccessInput.Parse(OriginX) is not { } originX
            || FurnitureAccessInput.Parse(OriginY) is not { } originY
            || FurnitureAccessInput.Parse(Opacity) is not { } opacity)
        {
            Invalid();
            return null;
        }
        // Unchecked layers become hidden layers. The stored attachment is carried over, so
        // re-applying settings without a pending file keeps the existing source.
        var reference = new CadReference(drawing, scale, PlanPoint.Mm(originX, originY))
        {
            HiddenLayers = [.. Layers.Where(layer => !layer.Included).Select(layer => layer.Name)],
            Opacity = (double)opacity,
            IsVisible = Visible,
            ProjectToPlane = ProjectToPlane,
            SourceAttachment = Document.Project.Floor(Document.Floor).CadReference?.SourceAttachment
        };
        if (!reference.FitsPlan())
        {
            Invalid();
            return null;
        }
        // Any point with |Z| above 1e-6 marks the drawing as 3D, and it is then accepted only with
        // ProjectToPlane on, giving a specific error instead of the generic invalid message.
        var hasHeight = drawing.Strokes.SelectMany(stroke => stroke.Points).Concat(drawing.Labels.Select(label => label.Point))
            .Any(point => Math.Abs(point.Z) > 1e-6);
        if (hasHeight && !ProjectToPlane)
        {
            Error = Strings.CadProjectionRequired;
            return null;
        }
        return reference;
    }

    [RelayCommand]
    private void ApplyReference()
    {
        if (Busy || Draft() is not { } reference) return;
        if (!AppLog.Run("Apply CAD reference", () =>
        {
            var project = Document.Project;
            // Only a pending drawing gets a new attachment, named with a random GUID and the
            // lower-cased source extension, so "Plan.DXF" becomes "cad-<32 hex digits>.dxf".
            if (pending is { } uncommitted)
            {
                var attachment = $"cad-{Guid.NewGuid():N}{Path.GetExtension(uncommitted.Drawing.SourceName).ToLowerInvariant()}";
                project = project with { Attachments = project.Attachments.Add(attachment, uncommitted.Source.ToArray().ToImmutableArray()) };
                reference = reference with { SourceAttachment = attachment };
            }
            project = project.UpdateFloor(Document.Floor, floor => floor with { CadReference = reference });
            // Validation runs on the new project before Document.Apply makes it the current state.
            ProjectFile.ValidateAttachments(project);
            Document.Apply(project, Strings.CadUndo);
        }))
        {
            Error = Strings.OperationFailed;
            return;
        }
        // Pending is cleared only after success, so a failed apply keeps the loaded drawing for
        // another try.
        pending = null;
        Refresh();
        Error = null;
    }

    [RelayCommand]
    private async Task ConvertWalls()
    {
        // Thickness is in millimetres and must lie between 10 and 5000 inclusive.
        if (Busy || Draft() is not { } reference || FurnitureAccessInput.Parse(Thickness) is not { } thickness
            || thickness is < 10 or > 5000)
        {
            Invalid();
            return;
        }
        // Only strokes on visible layers are converted.
        var strokes = reference.Drawing.Strokes.Where(stroke => !reference.HiddenLayers.Contains(stroke.Layer)).ToArray();
        if (strokes.Any(stroke => stroke.Curved) && !ApproximateCurves)
        {
            Error = Strings.CadCurvesNeedChoice;
            return;
        }
        // An open stroke of n points yields n-1 segments and a closed one yields n, since its last
        // point joins the first; a closed 4-point rectangle counts 4. More than 2000 in total is
        // refused.
        if (strokes.Sum(stroke => stroke.Points.Length - (stroke.Closed ? 0 : 1)) > 2000)
        {
            Error = Strings.CadTooManyWalls;
            return;
        }
        // These snapshots are compared after the background work to detect any edit or navigation
        // made while it ran.
        var captured = Document;
        var floorId = Document.Floor;
        var variantId = Document.Variant;
        var before = Document.Project;
        Busy = true;
        Error = null;
        try
        {
            var graph = await Task.Run(() =>
            {
                var building = before.Floor(floorId).Variant(variantId).Walls;
                var spec = new WallSpec(Length.Mm(thickness));
                foreach (var stroke in strokes)
                {
                    var points = stroke.Points;
                    var count = points.Length - (stroke.Closed ? 0 : 1);
                    for (var point = 0; point < count; point++)
                    {
                        var from = reference.Point(points[point]);
                        // The modulo wraps the last index to 0 for closed strokes; for open
                        // strokes count stops one short, so it never wraps.
                        var to = reference.Point(points[(point + 1) % stroke.Points.Length]);
                        // Segments shorter than 1 mm are skipped rather than added as walls.
                        if (from.DistanceTo(to).Millimetres < 1) continue;
                        // Each AddWall returns a new graph built on the previous one, merging ends
                        // within the project's merge tolerance.
                        building = building.AddWall(from, to, spec, before.Settings.MergeTolerance, out _);
                    }
                }
                return building;
            });
            // The reference check on Project catches any edit made during the calculation; the
            // result is then discarded rather than overwriting it.
            if (!ReferenceEquals(captured, Document) || Document.Floor != floorId || Document.Variant != variantId
                || !ReferenceEquals(before, Document.Project))
            {
                Error = Strings.AccessDrawingChanged;
                AppLog.Warning("CAD wall conversion target changed during calculation");
                return;
            }
            // The whole computed graph replaces the walls as a single undo step.
            Document.EditWalls(_ => graph, Strings.CadWallsUndo);
            Refresh();
        }
        catch (Exception error)
        {
            AppLog.Error(error, "Cannot convert CAD lines to walls");
            Error = Strings.OperationFailed;
        }
        finally { Busy = false; }
    }

    [RelayCommand]
    private void Remove()
    {
        if (Busy) return;
        // Clears the floor's reference in one undoable step and also drops any pending drawing.
        if (!AppLog.Run("Remove CAD reference", () => Document.Apply(
                Document.Project.UpdateFloor(Document.Floor, floor => floor with { CadReference = null }), Strings.CadUndo)))
        {
            Error = Strings.OperationFailed;
            return;
        }
        pending = null;
        Refresh();
        Error = null;
    }

    [RelayCommand]
    private async Task ExportDxf()
    {
        if (Busy) return;
        // The view project and floor are captured before the save picker, so the export reflects
        // the state at the moment the command started.
        var captured = Document.ViewProject;
        var floor = Document.Floor;
        var path = await editor.Shell.PickDxfToSave(captured.Name);
        if (path is null) return;
        // The temporary file sits next to the target under a random suffix, so an existing file is
        // replaced only after a complete write.
        var temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        Busy = true;
        try
        {
            await Task.Run(() =>
            {
                using var output = File.Create(temporary);
                CadExport.Write(output, captured, floor);
            });
            // Overwrites an existing file at the chosen path.
            File.Move(temporary, path, true);
            Error = null;
        }
        catch (Exception error)
        {
            AppLog.Error(error, "Cannot export DXF");
            Error = Strings.OperationFailed;
        }
        finally
        {
            Busy = false;
            // Reached when the write or the move failed; a failed delete is only logged, so the
            // finally block never throws.
            if (File.Exists(temporary))
                try { File.Delete(temporary); } catch (Exception error) { AppLog.Warning(error, "Cannot remove incomplete DXF output"); }
        }
    }

    private void Invalid()
    {
        AppLog.Warning("Invalid CAD reference scale, coordinates or options");
        Error = Strings.CadInvalid;
    }

    [RelayCommand]
    private async Task ExportMaker()
    {
        var captured = Document.ViewProject;
        var path = await editor.Shell.PickCsvToSave(captured.Name);
        if (path is null) return;
        // Uses the same temporary-file pattern as the DXF export, writing the furniture maker
        // report as CSV.
        var temporary = path + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            await Task.Run(() =>
            {
                using var stream = File.Create(temporary);
                CsvReport.Write(stream, ZenriZo.App.Printing.FurnitureMakerReport.Of(captured));
            });
            File.Move(temporary, path, true);
            Error = null;
        }
        catch (Exception error)
        {
            AppLog.Error(error, "Cannot export furniture maker data");
            Error = Strings.OperationFailed;
        }
        finally { if (File.Exists(temporary)) AppLog.Run("Remove incomplete furniture data output", () => File.Delete(temporary)); }
    }

    partial void OnUnitChanged(Choice<decimal>? value)
    {
        // A null choice, as set by SetDrawing, leaves the current Scale text unchanged.
        if (value is not null) Scale = value.Value.ToString(CultureInfo.CurrentCulture);
    }
}
