using System.Collections.Immutable;
using System.Globalization;
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Documents;
using ZenriZo.App.Editing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.Sheets;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>An imported plan underlay: load, calibrate, show,
/// clear — one per floor.</summary>
public sealed partial class UnderlayViewModel : ObservableObject
{
    readonly EditorContext context;
    readonly SurveyToolsViewModel tools;
    readonly CalibrationTool calibrationTool;

    public UnderlayViewModel(EditorContext context, SurveyToolsViewModel tools)
    {
        this.context = context;
        this.tools = tools;
        calibrationTool = new CalibrationTool(
            Strings.PromptCalibrateFirst,
            Strings.PromptCalibrateSecond);
        // The tool raises Measured once both points are picked; the handler is async void in
        // effect, so Calibrate must report its own errors rather than throw.
        calibrationTool.Measured += async (_, measured)
            => await Calibrate(measured.Item1, measured.Item2);
    }

    /// <summary>Updates displayed state after a document or restore change.</summary>
    public void Refresh() => OnPropertyChanged(nameof(HasUnderlay));

    /// <summary>Gets a value indicating whether this floor has an imported
    /// underlay.</summary>
    public bool HasUnderlay => Floor.Underlay != null;

    ProjectDocument Document => context.Document;
    Floor Floor => Document.Project.Floor(Document.Floor);

    /// <summary>Imports an image of the plan: the image is embedded —
    /// validated against the attachment cap — and placed at a nominal
    /// width; it still has to be calibrated before anything can be
    /// measured from it.</summary>
    [RelayCommand]
    async Task Load()
    {
        var path = await context.Shell.PickImage();
        if (path is null)
            return;
        try
        {
            var bytes = ImmutableArray.Create(
                await File.ReadAllBytesAsync(path, CancellationToken.None));
            using var image = UnderlayLayer.Decode(bytes);
            if (image is null)
            {
                await context.Shell.ShowError(Strings.UnderlayUnreadable);
                return;
            }
            // A fresh GUID keeps the attachment name unique per import, and the lowercased
            // extension keeps the image format recognisable by name.
            var underlay = Underlay.Place(
                $"underlay-{Guid.NewGuid():N}{Path.GetExtension(path).ToLowerInvariant()}",
                image.Width, image.Height, Length.Mm(12000m));
            var project = Document.Project
                .SetUnderlay(Document.Floor, underlay, bytes);
            // Validate the exact save invariant before applying the edit, so
            // the old underlay survives the refusal.
            ProjectFile.ValidateAttachments(project);
            Document.Apply(project, Strings.UndoUnderlay);
            // Arming calibration straight after import steers the user to set the scale before
            // measuring.
            tools.Use(calibrationTool);
        }
        catch (ProjectFileException tooLarge)
        {
            AppLog.Warning(tooLarge, "Underlay makes the project too large");
            await context.Shell.ShowError(Strings.AttachmentTooLarge);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot read underlay {Path}", path);
            await context.Shell.ShowError(string.Format(
                CultureInfo.CurrentCulture, Strings.OpenFailed, exception.Message));
        }
    }

    /// <summary>Arms the two-pick calibration: the user marks two known
    /// points, then enters the real distance between them.</summary>
    [RelayCommand]
    void StartCalibration()
    {
        if (!HasUnderlay)
            return;
        tools.Use(calibrationTool);
    }

    /// <summary>Sizes the underlay from its two picked points and the
    /// distance the user enters between them.</summary>
    public async Task Calibrate(Point first, Point second)
    {
        // The tool is disarmed first so that a cancelled or invalid answer does not leave picking
        // active.
        tools.Use(null);
        // The underlay may have been removed or the floor switched while the points were being
        // picked.
        if (!HasUnderlay)
            return;
        var answer = await context.Shell.AskText(
            Strings.DistanceTitle, Strings.DistanceQuestion);
        if (answer is null)
            return;
        var a = PlanPoint.FromComputed(new Vec2(first.X, first.Y));
        var b = PlanPoint.FromComputed(new Vec2(second.X, second.Y));
        // A zero or negative distance, or two identical points, would give no scale, so both are
        // refused before the underlay changes.
        if (!Length.TryParse(answer, LengthUnit.Millimetre, out var real)
            || !real.IsPositive || a == b)
        {
            await context.Shell.ShowError(string.Format(
                CultureInfo.CurrentCulture, Strings.InvalidInput, answer));
            return;
        }
        Change(underlay => underlay.Calibrate(a, b, real));
    }

    /// <summary>Shows or hides the underlay.</summary>
    [RelayCommand]
    void Toggle() => Change(underlay => underlay with { IsVisible = !underlay.IsVisible });

    /// <summary>Fades the underlay up, within the sensible range.</summary>
    [RelayCommand]
    void Lighter() => Change(underlay
        => underlay with { Opacity = Math.Max(0.1, underlay.Opacity - 0.15) });

    /// <summary>Deepens the underlay, within the sensible range.</summary>
    [RelayCommand]
    void Darker() => Change(underlay
        => underlay with { Opacity = Math.Min(1.0, underlay.Opacity + 0.15) });

    /// <summary>Removes the underlay and its image.</summary>
    [RelayCommand]
    void Remove()
        => Document.Apply(Document.Project.RemoveUnderlay(Document.Floor), Strings.UndoUnderlay);

    /// <summary>
    /// Every underlay edit goes through Document.Apply under one undo label, so each can be undone
    /// singly.
    /// </summary>
    void Change(Func<Underlay, Underlay> change)
        => Document.Apply(Document.Project.UpdateUnderlay(Document.Floor, change), Strings.UndoUnderlay);
}
