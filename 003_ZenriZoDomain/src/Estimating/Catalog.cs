using System.Collections.Immutable;
using ZenriZo.Domain.Model;
namespace ZenriZo.Domain.Estimating;

/// <summary>What the prices cover, and the rules that say which work a room needs.</summary>
public sealed record Catalog(
    string Name,
    string Version,
    ImmutableArray<CatalogMaterial> Materials,
    ImmutableArray<CatalogWork> Works)
{
    public const string WorkMeasure = "Work";

    public ImmutableArray<EstimateTemplate> Templates { get; init; } = [];

    public ImmutableArray<CatalogFinish> Finishes { get; init; } = [];


    /// <summary>
    /// What is built into a room of each function when the plan does not say.
    /// </summary>
    public ImmutableDictionary<RoomType, FinishDefaults> RoomDefaults { get; init; }
        = ImmutableDictionary<RoomType, FinishDefaults>.Empty;

    /// <summary>
    /// The material with the given code. A material that is not here throws rather than
    /// quietly getting a zero price.
    /// </summary>
    public CatalogMaterial Material(string code) => Materials.First(material => material.Code == code);

    /// <summary>
    /// Whether this catalog is a newer edition of the same one: same name, and a version that
    /// compares ordinally higher.
    /// </summary>
    public bool IsNewerEditionOf(Catalog other) => Name == other.Name && string.CompareOrdinal(Version, other.Version) > 0;

    /// <summary>A finish by its code; <c>null</c> when the catalog has no such one.</summary>
    public CatalogFinish? Finish(string code) => code == null ? null : Finishes.FirstOrDefault(finish => finish.Code == code);

    /// <summary>
    /// The finish a room wears on one of its surfaces. What the plan names for it wins, including
    /// the plain default; where it says nothing, the room's function decides; <c>null</c> where
    /// neither does or the named finish is not there.
    /// </summary>
    public CatalogFinish? FinishOf(Room room, FinishSurface surface)
    {
        // What the plan names wins — including the plain default. The function decides only
        // where the plan names nothing that fits the surface.
        var named = Finish(room.Finish.For(surface));
        // A named finish for another kind of surface is passed over, and the room's function
        // decides instead.
        if (named is not null && named.Surface == surface) return named;

        // A room type with no defaults of its own falls back to the Unspecified entry; with
        // neither, the surface gets no finish.
        var defaults = RoomDefaults.GetValueOrDefault(room.Type) ?? RoomDefaults.GetValueOrDefault(RoomType.Unspecified);
        return defaults is null ? null : Finish(defaults.For(surface));
    }

    /// <summary>All finishes that dress one kind of surface.</summary>
    public IEnumerable<CatalogFinish> FinishesOf(FinishSurface surface)
        => Finishes.Where(finish => finish.Surface == surface);

    /// <summary>
    /// Whether a work is done in a room without being asked for. Floor joint profiles follow the
    /// room's own flag; a work a zone of the room names is done; a work no finish lists follows
    /// the room type; otherwise it is done where any finish the room wears lists it.
    /// </summary>
    public bool IsDoneByDefault(CatalogWork work, Room room)
    {
        // A work that reads the floor joint length is decided by the room's flag alone, even where
        // a zone or finish names it.
        if (work.Quantity.Measures.Contains("FloorJointLength"))
            return room.Finish.WithFloorJointProfile;

        // Scan zones never pull in a work; only other zone kinds that carry the work's code do.
        if (room.Rough.Zones.Any(zone => zone.Kind != WorkZoneKind.Scan && zone.Code == work.Code)) return true;

        // A work no finish lists is decided by the room type alone.
        if (!Finishes.Any(finish => finish.Works.Contains(work.Code))) return work.AppliesTo(room.Type);

        // This checks the finish each surface resolves to, so a room-type default counts here just
        // as a named finish does.
        if (Enum.GetValues<FinishSurface>().Any(surface => FinishOf(room, surface)?.Works.Contains(work.Code) ?? false))
            return true;

        // The lower walls count only where the room has a lower wall height.
        return (room.Finish.LowerWallHeight.IsPositive
                && (Finish(room.Finish.LowerWalls)?.Works.Contains(work.Code) ?? false))
            || room.Finish.WallSections.Any(section => Finish(section.Finish)?.Works.Contains(work.Code) ?? false)
            || room.Finish.FloorZones.Any(zone => Finish(zone.Finish)?.Works.Contains(work.Code) ?? false)
            || room.Finish.CeilingZones.Any(zone => (Finish(zone.Finish)?.Works.Contains(work.Code) ?? false)
                                                 || (Finish(zone.EdgeFinish)?.Works.Contains(work.Code) ?? false));
    }

    /// <summary>
    /// What is wrong with this catalog: codes used twice, references to unknown works, materials or
    /// measures, invalid layer limits, and a material that cuts but whose bar length is missing.
    /// </summary>
    public IReadOnlyList<string> Problems()
    {
        var problems = new List<string>();

        // A swatch must be valid and carry the same colour as the finish; base codes are limited
        // to 100 characters and base names to 300.
        problems.AddRange(Finishes
            .Where(finish =>
                finish.Swatch?.IsValid == false
                || finish.Swatch is { } swatch && finish.Color != swatch.Rgb
                || finish.ColorBaseCode?.Length > 100
                || finish.ColorBaseName?.Length > 300)
            .Select(finish => $"Finish {finish.Code} has invalid palette metadata."));

        // A set of codes, so duplicate materials collapse here; the duplicates are reported
        // separately below.
        var materials = Materials.Select(material => material.Code).ToHashSet();
        problems.AddRange(Materials.GroupBy(material => material.Code).Where(group => group.Count() > 1).Select(group => $"Material code '{group.Key}' is used twice."));
        problems.AddRange(Works.GroupBy(work => work.Code).Where(group => group.Count() > 1).Select(group => $"Work code '{group.Key}' is used twice."));
        // A zero or negative package size would leave nothing to round purchases up to.
        problems.AddRange(Materials.Where(material => material.Package <= 0).Select(material => $"Material '{material.Code}' has no package size."));

        var works = Works.Select(work => work.Code).ToHashSet();
        problems.AddRange(Templates.SelectMany(template => template.Works
            .Where(code => !works.Contains(code))
            .Select(code => $"Template '{template.Code}' names unknown work '{code}'.")));
        problems.AddRange(Finishes.GroupBy(finish => finish.Code).Where(group => group.Count() > 1).Select(group => $"Finish code '{group.Key}' is used twice."));
        problems.AddRange(Finishes.SelectMany(finish => finish.Works
            .Where(code => !works.Contains(code))
            .Select(code => $"Finish '{finish.Code}' names unknown work '{code}'.")));

        // A default that names a missing finish also fails, since its surface then compares as
        // null.
        foreach (var (type, defaults) in RoomDefaults)
            problems.AddRange(Enum.GetValues<FinishSurface>()
                .Where(surface => defaults.For(surface) is not null && Finish(defaults.For(surface))?.Surface != surface)
                .Select(surface => $"Default {surface} finish '{defaults.For(surface)}' of {type} rooms is not a {surface} finish."));

        foreach (var work in Works)
        {
            var limits = work.LayerLimits;
            // A floor of zero or less, a ceiling below the floor, or an under-tile floor below the
            // general floor is invalid, and so is a blank product or source.
            if (limits is not null
                && (limits.Minimum <= 0 || limits.Maximum < limits.Minimum
                    || limits.UnderTileMinimum is { } underTile && underTile < limits.Minimum
                    || string.IsNullOrWhiteSpace(limits.Product)
                    || string.IsNullOrWhiteSpace(limits.Source)))
                problems.Add($"Work '{work.Code}' has invalid layer limits.");

            // A measure nobody produces would be read as zero, and every material
            // priced off it would come to nothing and be listed as included.
            var readable = work.Scope == WorkScope.Room ? Measures.RoomNames : Measures.PlanNames;
            // Measure names are compared exactly, so a name in another letter case is reported as
            // unknown.
            problems.AddRange(work.Quantity.Measures.Except(readable)
                .Select(name => $"Work '{work.Code}' reads unknown measure '{name}'."));

            foreach (var use in work.Materials)
            {
                // This is checked against the set of codes, so an unknown material is reported
                // rather than thrown by Material.
                if (!materials.Contains(use.Material))
                    problems.Add($"Work '{work.Code}' uses unknown material '{use.Material}'.");
                else if (use.Cut && Material(use.Material).Bar is not > 0)
                    problems.Add($"Work '{work.Code}' cuts material '{use.Material}', which has no bar length.");

                // Cutting needs the run lengths of the work's quantity; a quantity with no runs
                // cannot be split into bars.
                if (use.Cut && Measures.RunsOf(work.Quantity) is null)
                    problems.Add($"Work '{work.Code}' cuts '{use.Material}', but only skirting, cornice and door trim runs can be cut so far.");

                // Material amounts may also read the work's own quantity through WorkMeasure,
                // which no room or plan produces.
                problems.AddRange(use.Amount.Measures.Except(readable).Except([WorkMeasure])
                    .Select(name => $"Material of work '{work.Code}' reads unknown measure '{name}'."));
            }
        }

        // An empty list means no problem was found.
        return problems;
    }
}
