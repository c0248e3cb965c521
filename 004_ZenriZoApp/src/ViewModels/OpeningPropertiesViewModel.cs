/*
 * Shows the properties of the selected openings and writes each edit back to all of them at once
 * through the project document. Show loads a selection, skipping ids the wall graph no longer
 * holds, and fills every editable property with the value all chosen openings share, or a blank,
 * null or false when they differ. The refreshing flag keeps those assignments from triggering the
 * generated change hooks. Afterwards each hook builds an opening transform, and Apply runs it over
 * the selection as one undoable wall edit. Length entries parse as centimetres, and a rejected
 * entry sets Error instead of editing anything.
 */
using System.Globalization;

using CommunityToolkit.Mvvm.ComponentModel;

using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>The properties of the selected openings, edited together: every change applies the
/// new value to each selected opening at once. Lengths read and write in centimetres.</summary>
public sealed partial class OpeningPropertiesViewModel : ObservableObject
{
    /// <summary>
    /// Called on every read rather than captured once, so each getter and edit works on whatever
    /// document the factory returns at that moment.
    /// </summary>
    private readonly Func<ProjectDocument> document;

    /// <summary>
    /// Set only by Show; until then it is empty, so HasSelection and the All flags are false.
    /// </summary>
    private OpeningId[] openings = [];
    /// <summary>
    /// True while Show assigns the properties, so the change hooks see the new values but do not
    /// apply them back to the openings.
    /// </summary>
    private bool refreshing;

    public OpeningPropertiesViewModel(Func<ProjectDocument> document)
    {
        this.document = document;
    }

    /// <summary>
    /// Show finds the entry for a shared kind with First, so a kind missing from this list would
    /// throw there.
    /// </summary>
    public IReadOnlyList<Choice<OpeningKind>> Kinds { get; } =
    [
        new(OpeningKind.Window, Strings.KindWindow),
        new(OpeningKind.Door, Strings.KindDoor),
        new(OpeningKind.Doorway, Strings.KindDoorway),
        new(OpeningKind.Niche, Strings.KindNiche),
    ];

    /// <summary>The trim choices a door can be set to.</summary>
    public IReadOnlyList<Choice<DoorTrimSides>> TrimChoices { get; } =
    [
        new(DoorTrimSides.Both, Strings.TrimBoth),
        new(DoorTrimSides.One, Strings.TrimOne),
        new(DoorTrimSides.None, Strings.TrimNone),
    ];

    /// <summary>Whether there is a selection to show.</summary>
    public bool HasSelection => openings.Length > 0;

    /// <summary>Whether every selected opening is a window, which is the only kind with a
    /// compass orientation.</summary>
    public bool AllWindows => HasSelection
        && openings.All(id => document().Walls.Openings[id].Kind == OpeningKind.Window);

    /// <summary>Whether every selected opening is a door.</summary>
    public bool AllDoors => HasSelection
        && openings.All(id => document().Walls.Openings[id].Kind == OpeningKind.Door);

    /// <summary>Whether every selected opening is a niche.</summary>
    public bool AllNiches => HasSelection
        && openings.All(id => document().Walls.Openings[id].Kind == OpeningKind.Niche);

    /// <summary>How far a single selected door's trim extends over the wall, worked out from
    /// the wall's own thickness; empty for anything else.</summary>
    public string Extension
    {
        get
        {
            var graph = document().Walls;

            // The list pattern matches exactly one selected id, so zero or several openings give
            // an empty text, as does a single opening that is not a door.
            if (openings is not [var id] || graph.Openings[id] is not { Kind: OpeningKind.Door } door)
            {
                return "";
            }

            // The extension depends on the thickness of the wall the door sits in, so the same
            // door settings can give different results on different walls.
            var extension = door.Door.ExtensionWidth(graph.Walls[door.Wall].Thickness);

            // A zero or negative extension shows the no-extension text rather than a length.
            return extension.IsPositive
                ? string.Format(CultureInfo.CurrentCulture, Strings.DoorExtension,
                    extension.Format(LengthUnit.Centimetre))
                : Strings.DoorNoExtension;
        }
    }

    /// <summary>The heading for the selection, in the current culture.</summary>
    public string Heading => string.Format(
        CultureInfo.CurrentCulture, Strings.SelectedOpenings, openings.Length);

    /// <summary>The facing of a selected window: its compass point and angle from north.</summary>
    public string Facing
    {
        get
        {
            var current = document();

            // Only a single selected window has a facing; several windows could face different
            // ways.
            if (openings is not [var id] || current.Walls.Openings[id].Kind != OpeningKind.Window)
            {
                return "";
            }

            // The bearing combines the outward normal of the window's wall with the north angle of
            // the document's current floor.
            var bearing = Compass.Bearing(Compass.OutwardNormal(current.Walls, id),
                current.Project.Floor(current.Floor).NorthAngle);

            // Math.Round takes the bearing to a whole number of degrees, with halves going to the
            // even value by default.
            return string.Format(CultureInfo.CurrentCulture, Strings.WindowFacing,
                CompassName(Compass.PointOf(bearing)), Math.Round(bearing));
        }
    }

    [ObservableProperty]
    public partial Choice<OpeningKind>? Kind { get; set; }

    [ObservableProperty]
    public partial string WidthText { get; set; } = "";

    [ObservableProperty]
    public partial string HeightText { get; set; } = "";

    [ObservableProperty]
    public partial string SillText { get; set; } = "";

    [ObservableProperty]
    public partial string DepthText { get; set; } = "";

    [ObservableProperty]
    public partial bool NicheOnLeft { get; set; }

    [ObservableProperty]
    public partial bool HingeAtEnd { get; set; }

    [ObservableProperty]
    public partial bool SillBoard { get; set; }

    [ObservableProperty]
    public partial bool Drip { get; set; }

    /// <summary>Which faces of a door's frame the trim applies to.</summary>
    [ObservableProperty]
    public partial Choice<DoorTrimSides>? Trim { get; set; }

    /// <summary>How deep a door's frame is.</summary>
    [ObservableProperty]
    public partial string FrameDepthText { get; set; } = "";

    [ObservableProperty]
    public partial bool SwingsLeft { get; set; }

    /// <summary>The problem a rejected entry was given, or none.</summary>
    [ObservableProperty]
    public partial string? Error { get; private set; }

    /// <summary>Shows the selected openings' own values.</summary>
    public void Show(IEnumerable<OpeningId> selected)
    {
        var graph = document().Walls;

        // Ids no longer in the graph are dropped here, so Heading and the All flags count only
        // openings that still exist.
        openings = selected.Where(graph.Openings.ContainsKey).ToArray();
        var chosen = openings.Select(id => graph.Openings[id]).ToArray();

        // Must be set before the assignments below, otherwise each one would write its shown value
        // back into every selected opening.
        refreshing = true;

        // The cast to a nullable type makes Common return null when the kinds differ, rather than
        // the enum's first value.
        Kind = Common(chosen, opening => (OpeningKind?)opening.Kind) is { } kind
            ? Kinds.First(choice => choice.Value == kind)
            : null;

        // Casting to a nullable length makes differing widths, for example 90 and 80, give null
        // and so an empty box rather than a zero.
        WidthText = Text(Common(chosen, opening => (Length?)opening.Width));
        HeightText = Text(Common(chosen, opening => (Length?)opening.Height));
        SillText = Text(Common(chosen, opening => (Length?)opening.SillHeight));
        DepthText = Text(Common(chosen, opening => (Length?)opening.NicheDepth));
        // A check box shows ticked only when every chosen opening has the flag set; a mixed or
        // empty selection shows unticked.
        NicheOnLeft = chosen.Length > 0 && chosen.All(opening => opening.NicheOnLeft);

        HingeAtEnd = chosen.Length > 0 && chosen.All(opening => opening.HingeAtEnd);
        SwingsLeft = chosen.Length > 0 && chosen.All(opening => opening.SwingsLeft);
        SillBoard = chosen.Length > 0 && chosen.All(opening => opening.Window.SillBoard);
        Drip = chosen.Length > 0 && chosen.All(opening => opening.Window.Drip);

        Trim = Common(chosen, opening => (DoorTrimSides?)opening.Door.Trim) is { } trim
            ? TrimChoices.First(choice => choice.Value == trim)
            : null;

        FrameDepthText = Text(Common(chosen, opening => (Length?)opening.Door.FrameDepth));

        // Clears a rejection left from the previous selection.
        Error = null;
        refreshing = false;

        // These properties are computed on read, so they are announced by hand once the fields
        // they depend on are filled.
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(AllDoors));
        OnPropertyChanged(nameof(AllNiches));
        OnPropertyChanged(nameof(AllWindows));
        OnPropertyChanged(nameof(Extension));
        OnPropertyChanged(nameof(Heading));
        OnPropertyChanged(nameof(Facing));
    }

    /// <summary>Applies a length text to every selected opening, or rejects it.</summary>
    private void ApplyLength(string text, bool positiveOnly,
        Func<Opening, Length, Opening> change)
    {
        // Empty text is ignored, so a blank shown for differing values, or a cleared box, neither
        // edits the openings nor reports an error.
        if (refreshing || text.Length == 0)
        {
            return;
        }

        // Negative values are always rejected, and zero only where positiveOnly is set: "0" is
        // accepted for the sill but rejected for the width.
        if (Length.TryParse(text, LengthUnit.Centimetre, out var length)
            && (length.IsPositive || !positiveOnly && length == Length.Zero))
        {
            // A valid entry reaches Apply, which clears any earlier error.
            Apply(opening => change(opening, length));
        }
        else
        {
            Error = string.Format(CultureInfo.CurrentCulture, Strings.InvalidInput, text);
        }
    }

    private void Apply(Func<Opening, Opening> change)
    {
        Error = null;
        // Taking the array into a local keeps this edit bound to the selection as it is now.
        var selected = openings;

        // All selected openings change in one EditWalls call under one undo label; Aggregate
        // passes each updated graph on to the next id, and ids removed since Show are skipped.
        document().EditWalls(
            graph => selected.Where(graph.Openings.ContainsKey)
                .Aggregate(graph, (current, id) => current.UpdateOpening(id, change)),
            Strings.UndoOpening);
    }

    /// <summary>
    /// A null kind, shown when the selection mixes kinds, is not applied.
    /// </summary>
    partial void OnKindChanged(Choice<OpeningKind>? value)
    {
        if (!refreshing && value is not null)
        {
            Apply(opening => opening with { Kind = value.Value });
        }
    }

    partial void OnWidthTextChanged(string value) =>
        ApplyLength(value, true, (opening, width) => opening with { Width = width });

    partial void OnHeightTextChanged(string value) =>
        ApplyLength(value, true, (opening, height) => opening with { Height = height });

    /// <summary>
    /// The sill is the only length here that may be zero.
    /// </summary>
    partial void OnSillTextChanged(string value) =>
        ApplyLength(value, false, (opening, sill) => opening with { SillHeight = sill });

    partial void OnDepthTextChanged(string value) =>
        ApplyLength(value, true, (opening, depth) => opening with { NicheDepth = depth });

    partial void OnNicheOnLeftChanged(bool value)
    {
        if (!refreshing)
        {
            Apply(opening => opening with { NicheOnLeft = value });
        }
    }

    partial void OnHingeAtEndChanged(bool value)
    {
        if (!refreshing)
        {
            Apply(opening => opening with { HingeAtEnd = value });
        }
    }

    partial void OnSillBoardChanged(bool value)
    {
        if (!refreshing)
        {
            // The nested with keeps the window's other settings and changes only the sill board.
            Apply(opening => opening with { Window = opening.Window with { SillBoard = value } });
        }
    }

    partial void OnDripChanged(bool value)
    {
        if (!refreshing)
        {
            Apply(opening => opening with { Window = opening.Window with { Drip = value } });
        }
    }

    partial void OnTrimChanged(Choice<DoorTrimSides>? value)
    {
        if (!refreshing && value is not null)
        {
            // A null trim, shown when the doors differ, leaves them unchanged.
            Apply(opening => opening with { Door = opening.Door with { Trim = value.Value } });
        }
    }

    /// <summary>
    /// The frame depth must be positive and, like the other door settings, replaces only that field
    /// in each opening's door record.
    /// </summary>
    partial void OnFrameDepthTextChanged(string value) =>
        ApplyLength(value, true,
            (opening, depth) => opening with { Door = opening.Door with { FrameDepth = depth } });

    partial void OnSwingsLeftChanged(bool value)
    {
        if (!refreshing)
        {
            Apply(opening => opening with { SwingsLeft = value });
        }
    }

    /// <summary>The centimetre entry for a length, empty for none of them.</summary>
    private static string Text(Length? length) => length is { } value
        ? value.Format(LengthUnit.Centimetre)
        : "";

    /// <summary>The value every one of the chosen openings shares, or none when they differ.</summary>
    private static T? Common<T>(IReadOnlyList<Opening> chosen, Func<Opening, T> read)
    {
        // With no openings there is nothing to share; for the nullable types used here, default is
        // null.
        if (chosen.Count == 0)
        {
            return default;
        }

        var first = read(chosen[0]);

        // Every opening is compared with the first using the type's default equality, so one
        // differing value makes the result default.
        return chosen.All(opening => EqualityComparer<T>.Default.Equals(read(opening), first))
            ? first
            : default;
    }

    /// <summary>The compass point's translated name.</summary>
    public static string CompassName(CompassPoint point) => point switch
    {
        CompassPoint.North => Strings.CompassNorth,
        CompassPoint.NorthEast => Strings.CompassNorthEast,
        CompassPoint.East => Strings.CompassEast,
        CompassPoint.SouthEast => Strings.CompassSouthEast,
        CompassPoint.South => Strings.CompassSouth,
        CompassPoint.SouthWest => Strings.CompassSouthWest,
        CompassPoint.West => Strings.CompassWest,
        _ => Strings.CompassNorthWest,
    };
}
