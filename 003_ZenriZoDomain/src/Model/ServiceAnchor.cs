namespace ZenriZo.Domain.Model;

using ZenriZo.Domain.Geometry;

/// <summary>
/// One end of a pipe, attached to plan geometry instead of frozen
/// coordinates that rot the moment a fixture moves.
///
/// <para>Frozen coordinates stay behind when a fixture is moved; an
/// anchor follows.</para>
/// </summary>
/// <param name="Element">The fixture or service component it hangs off.</param>
/// <param name="IsFixture">True when <see cref="Element"/> names a fixture.</param>
/// <param name="Along">
/// Distance from the element's position along its rotated long axis,
/// in mm. Negative reaches the back.
/// </param>
/// <param name="Across">Distance off the centreline, in mm. Positive is to the left.</param>
/// <param name="AboveBase">
/// Height above the element's base, in mm. The base is the fixture's
/// elevation, or a component's base height.
/// </param>
public sealed record ServiceAnchor(System.Guid Element, bool IsFixture,
    decimal Along, decimal Across, decimal AboveBase)
{
    /// <summary>
    /// Where this anchor sits. An anchor on a fixture follows it when it
    /// moves; an anchor whose element is gone resolves to null.
    /// </summary>
    public ServicePoint Resolve(PlanVariant plan)
    {
        if (IsFixture && plan.Fixtures.TryGetValue(new FixtureId(Element), out var fixture))
        {
            // Rotation is in degrees, so it is converted to radians for the trigonometry.
            var rad = fixture.Rotation * Math.PI / 180;
            var axis = new Vec2(Math.Cos(rad), Math.Sin(rad));
            var normal = new Vec2(-axis.Y, axis.X);
            // The normal is the axis turned a quarter turn anticlockwise, so a positive Across
            // lands to the left. For example, at rotation 90, Along 100 and Across 50 move the
            // point +100 in Y and −50 in X from the fixture's position.
            var spot = fixture.Position.ToVec2() + axis * (double)Along + normal * (double)Across;
            return new((decimal)spot.X, (decimal)spot.Y, fixture.Elevation.Millimetres + AboveBase);
        }

        if (!IsFixture)
        {
            // A component's offsets are applied straight to X, Y and Z with no rotation, so Along
            // is always along X and Across along Y.
            var component = plan.Services.Components.FirstOrDefault(c => c.Id.Value == Element);
            if (component is not null)
                return new(component.Position.X + Along,
                           component.Position.Y + Across,
                           component.Position.Z + AboveBase);
        }

        // The element is gone. The caller falls back to the frozen points.
        return null!;
    }

    /// <summary>True when the element is set and every offset lies within ±100 m.</summary>
    public bool IsValid => Element != Guid.Empty && Along is >= -100000 and <= 100000
        && Across is >= -100000 and <= 100000 && AboveBase is >= -100000 and <= 100000;
}

/// <summary>
/// One of a building's distribution pipes as a route the engine may
/// change. Adding a route, deleting one, rerouting one: each is a delta.
/// </summary>
public sealed record ServiceRoute(
    ServiceRouteId Id, string Name, ServiceSystem System, decimal Diameter,
    System.Collections.Immutable.ImmutableArray<ServicePoint> Points)
{
    /// <summary>Pipe material, freeform like the room finishes it sits beside.</summary>
    public string Material { get; init; } = "";
    /// <summary>Where the starting height comes from, for the schedule to cite.</summary>
    public string StartHeightSource { get; init; } = "";
    /// <summary>Where the finishing height comes from, for the schedule to cite.</summary>
    public string EndHeightSource { get; init; } = "";
    /// <summary>The rule sizing this route, serialised whole.</summary>
    public HydraulicDesign Hydraulics { get; init; }
    /// <summary>Reserve, in % over the measured length.</summary>
    public decimal ReservePercent { get; init; }
    /// <summary>Minimum fall per metre of run, falling towards the drain.</summary>
    public decimal MinimumSlope { get; init; }
    /// <summary>The single gravity run, in metres, the standard allows.</summary>
    public decimal MaximumRunMetres { get; init; }
    /// <summary>The amendment and page behind the slope and the run.</summary>
    public string CriterionSource { get; init; } = "";
    /// <summary>True when the route runs down a chase.</summary>
    public bool InChase { get; init; }

    /// <summary>True for the gravity systems: sewer and condensate.</summary>
    public bool IsGravity
        => System is ServiceSystem.Sewer or ServiceSystem.Condensate;

    /// <summary>Where the route begins, when it hangs off a host rather than being typed out.</summary>
    public ServiceAnchor Start { get; init; }

    /// <summary>Where the route ends, when it hangs off a host rather than being typed out.</summary>
    public ServiceAnchor End { get; init; }

    public bool IsValid
    {
        get
        {
            // Points.IsDefault must be tested before Points.Length, because reading Length on a
            // default ImmutableArray throws.
            if (Id.Value == Guid.Empty
                || Name is not { Length: > 0 and <= 200 }
                || !Enum.IsDefined(System)
                // A pipe smaller than one millimetre is not a pipe.
                || Diameter is < 1 or > 3000
                || Points.IsDefault
                || Points.Length is not (>= 2 and <= 512)
                || !Points.All(point => point is not null && point.IsValid)
                || ReservePercent is < 0 or > 100
                || MinimumSlope is < 0 or > 1
                || MaximumRunMetres is < 0 or > 10000
                || StartHeightSource is not { Length: <= 2000 }
                || EndHeightSource is not { Length: <= 2000 }
                || Material is not { Length: <= 200 }
                || CriterionSource is not { Length: <= 2000 }
                || Start is not null && !Start.IsValid
                || End is not null && !End.IsValid
                || Hydraulics is not null && !Hydraulics.IsValid)
            {
                return false;
            }

            // Every segment must be at least a millimetre long.
            for (var index = 1; index < Points.Length; index++)
                if (Points[index].DistanceTo(Points[index - 1]) < 1) return false;

            return true;
        }
    }

    /// <summary>
    /// The route's path with its first and last points following the
    /// elements their anchors hang off. The stored points when there
    /// are no anchors.
    /// </summary>
    public System.Collections.Immutable.ImmutableArray<ServicePoint> ResolvedPoints(PlanVariant plan)
    {
        var path = Points;
        var start = Start?.Resolve(plan);
        // Only the end points follow anchors; interior vertices always keep their stored
        // coordinates. An anchor that resolves to null leaves the stored point in place.
        if (start is not null) path = path.SetItem(0, start);
        var end = End?.Resolve(plan);
        // SetItem replaces the last point, so with a single stored point both anchors write to the
        // same slot and End wins.
        if (end is not null) path = path.SetItem(path.Length - 1, end);
        return path;
    }

    /// <summary>The run's length, in metres.</summary>
    public decimal LengthMetres(PlanVariant plan)
    {
        // Segment distances are summed in millimetres and divided once. For example, segments of
        // 2500 and 1500 mm give 4 m.
        var path = ResolvedPoints(plan);
        // Millimetres to metres.
        return Enumerable.Range(1, path.Length - 1)
            .Sum(index => path[index - 1].DistanceTo(path[index])) / 1000m;
    }

    /// <summary>
    /// The run along the plane, in metres, with no Z: the length a
    /// gravity pipe is laid at its slope over.
    /// </summary>
    public decimal HorizontalMetres(PlanVariant plan)
    {
        var path = ResolvedPoints(plan);
        // Only plan distance counts, so a vertical riser adds nothing. For example, a 3000 mm drop
        // followed by a 4000 mm flat run gives 4 m here but 7 m from LengthMetres.
        return Enumerable.Range(1, path.Length - 1)
            .Sum(index => (decimal)Vec2.Distance(path[index - 1].PlanPoint, path[index].PlanPoint)) / 1000m;
    }

    /// <summary>The length to buy, in metres, with the reserve percentage added.</summary>
    public decimal PurchaseMetres(PlanVariant plan)
        => LengthMetres(plan) * (1m + ReservePercent / 100m);

    /// <summary>The route's elbows: one per interior vertex that bends.</summary>
    public int Bends(PlanVariant plan)
    {
        var path = ResolvedPoints(plan);
        // Math.Max keeps the count at zero for a two-point path; otherwise Range would be asked
        // for a negative count.
        return Enumerable.Range(1, Math.Max(0, path.Length - 2)).Count(index =>
        {
            var a = path[index - 1];
            var b = path[index];
            var c = path[index + 1];
            // The product of the two segment lengths is the divisor that normalises the dot
            // product. A zero-length segment makes it zero, and that vertex is skipped rather than
            // divided by.
            var lengths = a.DistanceTo(b) * b.DistanceTo(c);
            if (lengths <= 0) return false;
            var cosine = ((b.X - a.X) * (c.X - b.X) + (b.Y - a.Y) * (c.Y - b.Y)
                + (b.Z - a.Z) * (c.Z - b.Z)) / lengths;
            // A cosine of 0.999 is an angle of roughly 2.6°. Smaller deviations count as straight;
            // a full reversal has cosine −1 and counts as a bend.
            return cosine < 0.999m;
        });
    }
}
