using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Values of the cable-route panel: the height of the run and the slack kept
/// in reserve.
/// </summary>
public sealed partial class CableRouteInput : ObservableObject
{
    /// <summary>The height field's text.</summary>
    [ObservableProperty]
    private string heightText = "2700";

    /// <summary>The starting endpoint's height field's text.</summary>
    [ObservableProperty]
    private string startHeightText = "1500";

    /// <summary>The ending endpoint's height field's text.</summary>
    [ObservableProperty]
    private string endHeightText = "300";

    /// <summary>The reserve field's text, a percentage of the drawn length.</summary>
    [ObservableProperty]
    private string reserveText = "0";

    /// <summary>Whether the run is laid in conduit.</summary>
    [ObservableProperty]
    private bool inConduit = true;

    /// <summary>Whether the run is laid in a plastered chase.</summary>
    [ObservableProperty]
    private bool inChase = true;

    /// <summary>
    /// The distance within which an endpoint attaches to a fixture or a
    /// start panel.
    /// </summary>
    private static readonly Length SnapDistance = Length.Mm(100);

    /// <summary>
    /// Assembles the route the fields describe, or signals that they do not yet.
    /// </summary>
    /// <param name="circuit">The circuit whose conductors the run carries.</param>
    /// <param name="points">The run's points, in canvas position.</param>
    /// <param name="plan">The plan the endpoints may attach to.</param>
    /// <param name="isStartPanel">
    /// Whether a plan object is a start panel the starting endpoint may attach to.
    /// </param>
    /// <param name="replaceId">
    /// The run being edited, so editing it keeps its identity.
    /// </param>
    /// <returns>
    /// The route, or <see langword="null"/> when there are fewer than two points,
    /// the reserve is not a non-negative number or a height is not a
    /// non-negative distance.
    /// </returns>
    public CableRoute? Build(
        CircuitId circuit,
        IReadOnlyList<Point> points,
        PlanVariant plan,
        Func<PlanObject, bool> isStartPanel,
        CableRouteId? replaceId = null)
    {
        var reserve = Read(ReserveText);
        // Every check passes before any point is indexed, so locations[0] and locations[^1] below
        // always exist. Heights and reserve may be zero, but a field that does not parse rejects
        // the whole route.
        if (points.Count < 2 || reserve is not { } percent || percent < 0
            || !Length.TryParse(HeightText, LengthUnit.Millimetre, out var elevation) || elevation < Length.Zero
            || !Length.TryParse(StartHeightText, LengthUnit.Millimetre, out var startElevation)
                || startElevation < Length.Zero
            || !Length.TryParse(EndHeightText, LengthUnit.Millimetre, out var endElevation)
                || endElevation < Length.Zero)
        {
            return null;
        }

        var locations = points
            .Select(point => PlanPoint.FromComputed(new Vec2(point.X, point.Y)))
            .ToArray();

        // An endpoint within SnapDistance of a fixture attaches to the nearest
        // one; the starting endpoint also attaches to the nearest start panel
        // within that distance.
        var first = locations[0];
        // The cast to a nullable id makes FirstOrDefault give null, not a default id, when no
        // fixture lies within SnapDistance. Because OrderBy is stable, the first fixture in
        // enumeration order wins a tie.
        FixtureId? AttachFixture(PlanPoint point) => plan.Fixtures.Values
            .Where(fixture => fixture.Position.DistanceTo(point) <= SnapDistance)
            .OrderBy(fixture => fixture.Position.DistanceTo(point))
            .Select(fixture => (FixtureId?)fixture.Id)
            .FirstOrDefault();
        // Only objects that isStartPanel accepts are considered, and only the starting endpoint is
        // measured against them. An empty result gives null through the nullable cast.
        PlanObjectId? AttachPanelIfStart(PlanPoint point) => plan.Objects.Values
            .Where(isStartPanel)
            .Where(panel => panel.Position.DistanceTo(first) <= SnapDistance)
            .OrderBy(panel => panel.Position.DistanceTo(first))
            .Select(panel => (PlanObjectId?)panel.Id)
            .FirstOrDefault();
        // Reusing replaceId lets an edited run replace the one it came from instead of sitting
        // beside it as a new route.
        return new CableRoute(replaceId ?? CableRouteId.New(), circuit, [.. locations])
        {
            Elevation = elevation,
            StartElevation = startElevation,
            EndElevation = endElevation,
            ReservePercent = percent,
            StartFixture = AttachFixture(first),
            EndFixture = AttachFixture(locations[^1]),
            StartPanel = AttachPanelIfStart(first),
            InConduit = InConduit,
            InChase = InChase,
        };
    }

    /// <summary>Loads a route's values, for editing it again.</summary>
    /// <param name="route">The route.</param>
    public void Load(CableRoute route)
    {
        // Heights are written back in millimetres, the same unit Build parses them in. A saved run
        // therefore reloads to the values it was built from.
        HeightText = NumberField.Format(route.Elevation.Millimetres);
        StartHeightText = NumberField.Format(route.StartElevation.Millimetres);
        EndHeightText = NumberField.Format(route.EndElevation.Millimetres);
        ReserveText = NumberField.Format(route.ReservePercent);
        InConduit = route.InConduit;
        InChase = route.InChase;
    }

    /// <summary>
    /// A field's text as a number, or <see langword="null"/> while it is empty or
    /// not one.
    /// </summary>
    /// <param name="text">The field's text.</param>
    /// <returns>The number, or <see langword="null"/>.</returns>
    private static decimal? Read(string text) =>
        NumberField.ParseDecimal(text, NumberStyles.AllowDecimalPoint);
}
