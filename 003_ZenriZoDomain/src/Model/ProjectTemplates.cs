/*
 * Builds small example projects, copies a project without its identifying data, and extracts or
 * applies shared settings between projects. ApplySettings first calls SettingsOf, which runs
 * ValidateSettings before copying anything. It then merges custom fixture types by code and keeps
 * existing colored finishes through PreserveColoredFinishes. Every rejected input raises
 * InvalidDataException, so a target never receives a partly merged result.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>Small example projects.</summary>
public static class ProjectTemplates
{
    /// <summary>
    /// Accepts 0 to 2 bedrooms. It draws a rectangular 200 mm block shell, a 2000 by 2000 mm corner
    /// room at the origin, and one full-depth partition per bedroom.
    /// </summary>
    public static Project Example(int bedrooms, string name, string floorName, string variantName)
    {
        if (bedrooms is < 0 or > 2) throw new ArgumentOutOfRangeException(nameof(bedrooms));
        var project = Project.Create(name, floorName, variantName, Length.Mm(2700));
        var floor = project.Floors[0];
        var spec = new WallSpec(Length.Mm(200), WallAlignment.Center, WallMaterial.Block);
        var graph = WallGraph.Empty;
        // AddWall returns a new graph, so the local function reassigns the captured variable after
        // each call. It passes a 20 mm tolerance and discards the out value.
        void Wall(int x1, int y1, int x2, int y2)
        {
            graph = graph.AddWall(PlanPoint.Mm(x1, y1), PlanPoint.Mm(x2, y2), spec, Length.Mm(20), out _);
        }

        // For example, 0 bedrooms gives 6000 by 5000 mm, 1 gives 9000 by 7000 mm, and 2 gives
        // 12000 by 7000 mm.
        var width = bedrooms switch { 0 => 6000, 1 => 9000, _ => 12000 };
        var depth = bedrooms == 0 ? 5000 : 7000;
        Wall(0, 0, width, 0);
        Wall(width, 0, width, depth);
        Wall(width, depth, 0, depth);
        Wall(0, depth, 0, 0);
        Wall(2000, 0, 2000, 2000);
        Wall(0, 2000, 2000, 2000);
        // Partitions step left from the right wall in 3000 mm bays. With 2 bedrooms and width
        // 12000, they land at x = 9000 and x = 6000.
        for (var index = 0; index < bedrooms; index++)
            Wall(width - ((index + 1) * 3000), 0, width - ((index + 1) * 3000), depth);
        // Replaces the wall graph of the first floor's active variant with the graph built above.
        return project.UpdateWalls(floor.Id, floor.ActiveVariant, _ => graph);
    }

    /// <summary>Copies floors and geometry while omitting card, background, and cost data.</summary>
    public static Project FromProject(Project project, string name)
    {
        // Keeps floors, settings and estimate. It resets the card and control, clears revisions
        // and attachments, blanks the album identity fields, and drops each floor's underlay and
        // CAD reference.
        return project with
        {
            Name = name,
            Card = ProjectCard.Empty,
            Control = new RenovationControl(),
            Revisions = [],
            Attachments = ImmutableDictionary<string, ImmutableArray<byte>>.Empty,
            Album = project.Album with { Title = null, Subtitle = null, Author = null, LogoAttachment = null },
            Floors = [.. project.Floors.Select(floor => floor with { Underlay = null, CadReference = null })],
        };
    }

    /// <summary>Extracts shared settings only; drawing data is deliberately omitted.</summary>
    public static Project SettingsOf(Project source)
    {
        // Validation runs first, so out-of-range source settings throw before any copy is made.
        ValidateSettings(source);
        // Starts from a fresh placeholder project. Its estimate begins from Empty, so only price
        // tables, material links, region factor and disabled norms carry over.
        return Project.Create("ZenriZo settings", "Settings", "Settings", Length.Mm(2700)) with
        {
            Settings = source.Settings,
            ColorSwatches = source.ColorSwatches,
            Catalog = source.Catalog,
            CustomFixtureTypes = source.CustomFixtureTypes,
            FavoriteFixtures = source.FavoriteFixtures,
            Album = source.Album with { Title = null, Subtitle = null, Author = null, LogoAttachment = null },
            Estimate = EstimateSettings.Empty with
            {
                WorkPrices = source.Estimate.WorkPrices,
                MaterialPrices = source.Estimate.MaterialPrices,
                MaterialLinks = source.Estimate.MaterialLinks,
                RegionFactor = source.Estimate.RegionFactor,
                DisabledNorms = source.Estimate.DisabledNorms,
            },
        };
    }

    public static Project ApplySettings(Project target, Project source)
    {
        // ToDictionary throws if the target already holds two custom fixture types with the same
        // code.
        var settings = SettingsOf(source);
        var fixtures = target.CustomFixtureTypes.ToDictionary(type => type.Code, StringComparer.Ordinal);
        foreach (var imported in settings.CustomFixtureTypes)
        {
            // An imported type whose code already exists must match on every field SameType
            // compares, or the import fails. An identical one simply overwrites, and a new code is
            // added.
            if (fixtures.TryGetValue(imported.Code, out var existing) && !SameType(existing, imported))
                throw new InvalidDataException($"Conflicting custom fixture type: {imported.Code}.");
            fixtures[imported.Code] = imported;
        }
        // The merged fixture set is checked as a whole before the result is built.
        new FixtureCatalog([.. fixtures.Values]).Validate();
        // The target keeps its geometry, card and album title fields. Swatches are merged,
        // favorites unioned, and album layout fields plus estimate price data come from the
        // source.
        return target with
        {
            Settings = settings.Settings,
            ColorSwatches = ColorPalette.Merge(target.ColorSwatches, settings.ColorSwatches),
            Catalog = PreserveColoredFinishes(CatalogFile.Of(target), CatalogFile.Of(settings)),
            CustomFixtureTypes = [.. fixtures.Values],
            FavoriteFixtures = target.FavoriteFixtures.Union(settings.FavoriteFixtures),
            Album = target.Album with
            {
                Parts = settings.Album.Parts,
                PlanPaper = settings.Album.PlanPaper,
                WithPrices = settings.Album.WithPrices,
                TileScale = settings.Album.TileScale,
            },
            Estimate = target.Estimate with
            {
                WorkPrices = settings.Estimate.WorkPrices,
                MaterialPrices = settings.Estimate.MaterialPrices,
                MaterialLinks = settings.Estimate.MaterialLinks,
                RegionFactor = settings.Estimate.RegionFactor,
                DisabledNorms = settings.Estimate.DisabledNorms,
            },
        };
    }

    /// <summary>
    /// Compares scalar fields with == and the Remplanner and Outline collections element by
    /// element.
    /// </summary>
    private static bool SameType(FixtureType left, FixtureType right) =>
        left.Code == right.Code && left.Name == right.Name && left.Discipline == right.Discipline &&
        left.Symbol == right.Symbol && left.Width == right.Width && left.Depth == right.Depth &&
        left.Height == right.Height && left.Elevation == right.Elevation && left.EstimateAs == right.EstimateAs &&
        left.Remplanner.SequenceEqual(right.Remplanner) && left.Outline.SequenceEqual(right.Outline);

    /// <summary>
    /// Every current finish that has a swatch must either be absent from the imported catalog, in
    /// which case it is appended, or match on swatch, surface, name, color and works.
    /// </summary>
    private static Catalog PreserveColoredFinishes(Catalog current, Catalog imported)
    {
        foreach (var existing in current.Finishes.Where(item => item.Swatch is not null))
        {
            var incoming = imported.Finish(existing.Code);
            if (incoming is not null &&
                (incoming.Swatch != existing.Swatch || incoming.Surface != existing.Surface ||
                 incoming.Name != existing.Name || incoming.Color != existing.Color || !incoming.Works.SequenceEqual(existing.Works)))
                throw new InvalidDataException("Imported catalog conflicts with an assigned color snapshot.");
            if (incoming is null) imported = imported with { Finishes = imported.Finishes.Add(existing) };
        }
        // Problems is checked after the append, so the appended finishes are validated with the
        // imported ones.
        if (imported.Problems().Count > 0)
            throw new InvalidDataException("Imported catalog cannot preserve existing colored finishes.");
        return imported;
    }

    private static void ValidateSettings(Project source)
    {
        var settings = source.Settings;
        var estimate = source.Estimate;
        // A single generic exception covers all limits: drawing scale 1 to 10000, merge tolerance
        // 0 to 10000 mm, region factor 0 to 100, and up to 10000 entries per price or link table.
        // Keys are 1 to 100 characters, prices 0 to 1e9, and links at most 4096 characters. Album
        // parts must be initialized, at most 100, unique and defined, and tile scale, when set, 1
        // to 10000.
        if (!Enum.IsDefined(settings.DisplayUnit) || settings.SecondaryUnit is { } unit && !Enum.IsDefined(unit) ||
            settings.DrawingScale is < 1 or > 10000 || settings.MergeTolerance.Millimetres is < 0 or > 10000 ||
            estimate.RegionFactor < 0 || estimate.RegionFactor > 100 || estimate.WorkPrices.Count > 10000 ||
            estimate.MaterialPrices.Count > 10000 || estimate.WorkPrices.Concat(estimate.MaterialPrices)
                .Any(pair => pair.Key.Length is < 1 or > 100 || pair.Value < 0 || pair.Value > 1_000_000_000) ||
            estimate.MaterialLinks.Count > 10000 || estimate.MaterialLinks.Any(pair =>
                pair.Key.Length is < 1 or > 100 || pair.Value.Length > 4096) ||
            source.CustomFixtureTypes.Length > 2000 || source.FavoriteFixtures.Count > 5000 ||
            source.FavoriteFixtures.Any(code => code.Length is < 1 or > 100) || source.Album.Parts.IsDefault ||
            source.Album.Parts.Length > 100 || source.Album.Parts.Distinct().Count() != source.Album.Parts.Length ||
            source.Album.Parts.Any(part => !Enum.IsDefined(part)) || !Enum.IsDefined(source.Album.PlanPaper) ||
            source.Album.TileScale is { } scale && (scale < 1 || scale > 10000))
            throw new InvalidDataException("Imported project settings exceed the supported limits.");
    }
}
