/*
 * A modal dialog that collects room side lengths, optional diagonals and whether to close the
 * contour, and re-validates on every edit to show a live summary. Read parses the input and builds
 * the request, and also writes the summary text as it goes. UpdateSummary calls Read on each
 * change to enable or disable Create. Create calls Read once more and keeps the request only when
 * it succeeds. Ask shows the dialog modally and returns that stored request.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using ZenriZo.App.Resources;

namespace ZenriZo.App.Dialogs;
public sealed class RoomInputDialog : Window
{
    private readonly TextBox sides;
    private readonly TextBox diagonals;
    private readonly CheckBox close;
    private readonly TextBlock summary;
    private readonly Button create;
    /// <summary>
    /// Set only when Create succeeds, so cancelling or closing the window leaves it null.
    /// </summary>
    private Services.RoomRequest? result;

    public RoomInputDialog()
    {
        Title = Strings.RoomTitle;
        Width = 460; SizeToContent = SizeToContent.Height; CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        sides = new TextBox { AcceptsReturn = true, Height = 110, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        diagonals = new TextBox { PlaceholderText = Strings.RoomDiagonalsHint };
        close = new CheckBox { Content = Strings.RoomCloseContour, IsChecked = true };
        summary = new TextBlock { TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        create = new Button { Content = Strings.RoomCreate, MinWidth = 96, IsDefault = true };
        var cancel = new Button { Content = Strings.Cancel, MinWidth = 96, IsCancel = true };
        cancel.Click += (_, _) => Close();
        create.Click += (_, _) =>
        {
            // Re-reads instead of reusing the last preview, so the stored request always matches
            // the current text.
            if (Read() is { } request) { result = request; Close(); }
        };
        sides.TextChanged += (_, _) => UpdateSummary();
        diagonals.TextChanged += (_, _) => UpdateSummary();
        close.IsCheckedChanged += (_, _) => UpdateSummary();
        Content = new StackPanel { Margin = new Avalonia.Thickness(20), Spacing = 12, Children =
        {
            new TextBlock { Text = Strings.RoomHint, TextWrapping = Avalonia.Media.TextWrapping.Wrap },
            sides,
            new TextBlock { Text = Strings.RoomDiagonals, TextWrapping = Avalonia.Media.TextWrapping.Wrap },
            diagonals,
            close,
            summary,
            new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8, Children = { create, cancel } }
        }};
        // Runs once at the start so Create starts disabled and the summary matches the default
        // field values.
        UpdateSummary();
        Opened += (_, _) => sides.Focus();
    }

    public static async Task<Services.RoomRequest?> Ask(Window owner)
    {
        var dialog = new RoomInputDialog();
        await dialog.ShowDialog(owner);
        // Null unless Create completed with a valid request.
        return dialog.result;
    }

    /// <summary>
    /// Validates in stages, and each failure writes its own message into the summary and returns
    /// null; on success it also writes the count, perimeter, closure gap and angles.
    /// </summary>
    private Services.RoomRequest? Read()
    {
        if (!Domain.Geometry.RoomContour.TryParseSides(sides.Text ?? "", Domain.Units.LengthUnit.Millimetre,
            out var parsedSides))
        {
            // Blank side text clears the summary instead of showing an error, so an untouched
            // dialog shows no complaint.
            summary.Text = string.IsNullOrWhiteSpace(sides.Text) ? "" : Strings.RoomInvalid;
            return null;
        }
        if (!Domain.Geometry.RoomContour.TryParseDiagonals(diagonals.Text ?? "", Domain.Units.LengthUnit.Millimetre,
            out var parsedDiagonals))
        { summary.Text = Strings.RoomInvalid; return null; }
        // When any diagonals are given, there must be exactly sides minus three, so five sides
        // need two; none at all is also accepted.
        if (parsedDiagonals.Count > 0 && parsedDiagonals.Count != parsedSides.Count - 3)
        {
            summary.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.RoomDiagonalsCount, parsedSides.Count, Math.Max(parsedSides.Count - 3, 0));
            return null;
        }
        var request = new Services.RoomRequest(parsedSides, close.IsChecked == true, parsedDiagonals);
        // The preview is built from the origin only to measure shape, angles and closure gap.
        var preview = request.ContourFrom(Domain.Units.PlanPoint.Mm(0, 0));
        if (preview is null) { summary.Text = Strings.RoomNoTriangle; return null; }
        var perimeter = parsedSides.Aggregate(Domain.Units.Length.Zero, (sum, side) => sum + side.Length);
        var angles = string.Join("; ", preview.InteriorAngles().Select(angle =>
            angle.ToString("0.#", System.Globalization.CultureInfo.CurrentCulture) + "°"));
        summary.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.RoomSummary, preview.Points.Count,
            perimeter.Format(Domain.Units.LengthUnit.Millimetre), preview.ClosureGap.Format(Domain.Units.LengthUnit.Millimetre))
            + Environment.NewLine + string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.RoomAngles, angles);
        return request;
    }

    private void UpdateSummary()
    {
        create.IsEnabled = Read() is not null;
        // Close contour can only be toggled while the diagonals field is blank.
        close.IsEnabled = string.IsNullOrWhiteSpace(diagonals.Text);
    }
}
