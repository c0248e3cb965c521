using System.Collections.Immutable;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Import;

/// <summary>
/// Reads a Remplanner plan archive into a new project: walls, openings, rooms, fixtures (matched by
/// their Remplanner codes in the fixture catalog) and electrical panels, counting what it skips.
/// </summary>
/// <remarks>
/// Remplanner's format is not published; this reader reads the schema it assumes and refuses
/// anything else with <see cref="RemplannerImportException"/>. The archive is a ZIP holding
/// <c>plan.json</c>: <c>{ "version": 1, "name", "ceilingHeight"?, "walls", "openings", "rooms",
/// "items", "panels" }</c>, lengths in millimetres, points as <c>[x, y]</c> with Y pointing down
/// as in the plan, rotations in degrees. Walls: <c>id, start, end, thickness, height?, material?</c>;
/// openings: <c>wall</c> (a wall id), <c>type</c> (window, door, doorway, niche), <c>offset</c> (of
/// its centre from the wall's start), <c>width, height, sill?</c>; rooms: <c>point, name?, type?,
/// ceilingHeight?</c>; items: <c>code, position, rotation?, width?, depth?, label?</c>; panels:
/// <c>position, rotation?, label?</c>. Other top-level lists are skipped and counted.
/// </remarks>
public static class ReMappNativeReader
{
    public const string PlanEntry = "plan.json";
    public const int SupportedVersion = 1;
    private const long MaximumPlanBytes = 16L * 1024 * 1024;

    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        RespectNullableAnnotations = true,
        RespectRequiredConstructorParameters = true,
    };

    public static RemplannerImportResult Read(Stream stream)
    {
        PlanDto plan;
        try
        {
            using var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
            var entry = archive.GetEntry(PlanEntry)
                ?? throw new RemplannerImportException($"The archive holds no {PlanEntry}; it is not a Remplanner plan.");
            if (entry.Length > MaximumPlanBytes) throw new RemplannerImportException("The Remplanner plan is too large.");
            using var json = entry.Open();
            plan = JsonSerializer.Deserialize<PlanDto>(json, Options)
                ?? throw new RemplannerImportException("The Remplanner plan is empty.");
        }
        catch (InvalidDataException error) { throw new RemplannerImportException("The file is not a Remplanner plan archive.", error); }
        catch (JsonException error) { throw new RemplannerImportException("The plan does not follow the Remplanner schema: " + error.Message, error); }
        if (plan.Version != SupportedVersion)
            throw new RemplannerImportException($"Remplanner plan version {plan.Version} is not supported; version {SupportedVersion} is.");
        if (new IEnumerable<object?>?[] { plan.Walls, plan.Openings, plan.Rooms, plan.Items, plan.Panels }.Any(list => list?.Contains(null) == true))
            throw new RemplannerImportException("The plan does not follow the Remplanner schema: a list holds an empty entry.");
        return Map(plan);
    }

    private static RemplannerImportResult Map(PlanDto plan)
    {
        var skipped = new SortedDictionary<string, int>(StringComparer.Ordinal);
        void Skip(string code, int count = 1) => skipped[code] = skipped.GetValueOrDefault(code) + count;
        if (plan.Other is { } other)
            foreach (var (key, value) in other)
                Skip(key, value.ValueKind == JsonValueKind.Array ? value.GetArrayLength() : 1);

        var name = string.IsNullOrWhiteSpace(plan.Name) ? "Remplanner" : plan.Name.Trim();
        var project = Project.Create(name, "1", "Remplanner", Length.Mm(plan.CeilingHeight ?? 2700m));
        var tolerance = project.Settings.MergeTolerance;

        var graph = WallGraph.Empty;
        var lines = new Dictionary<string, (Vec2 Start, Vec2 End)>(StringComparer.Ordinal);
        foreach (var wall in plan.Walls ?? [])
        {
            var (start, end) = (Point(wall.Start), Point(wall.End));
            var material = Enum.TryParse<WallMaterial>(wall.Material, true, out var parsed) && Enum.IsDefined(parsed) ? parsed : WallMaterial.Other;
            try
            {
                if (wall.Thickness <= 0) throw new ArgumentException("A wall needs a thickness.");
                graph = graph.AddWall(start, end, new WallSpec(Length.Mm(wall.Thickness), WallAlignment.Center, material,
                    ElementStatus.Existing, wall.Height is { } height ? Length.Mm(height) : null), tolerance, out _);
                lines[wall.Id] = (start.ToVec2(), end.ToVec2());
            }
            catch (ArgumentException) { Skip("walls"); }
        }

        var openings = 0;
        foreach (var opening in plan.Openings ?? [])
        {
            if (!Enum.TryParse<OpeningKind>(opening.Type, true, out var kind) || !Enum.IsDefined(kind)
                || !lines.TryGetValue(opening.Wall, out var line) || opening.Width <= 0 || opening.Height <= 0)
            {
                Skip("openings");
                continue;
            }
            // Walls drawn later may have split this one; the opening goes onto the piece that holds
            // its centre, measured from that piece's start.
            var centre = line.Start + (line.End - line.Start).Normalized() * (double)opening.Offset;
            var host = graph.Walls.Values.FirstOrDefault(wall => Vec2.DistanceToSegment(centre,
                graph.PositionOf(wall.Start).ToVec2(), graph.PositionOf(wall.End).ToVec2()) < 1);
            var offset = host is null ? Length.Zero : graph.PositionOf(host.Start).DistanceTo(PlanPoint.FromComputed(centre));
            var width = Length.Mm(opening.Width);
            if (host is null || offset - width / 2 < Length.Zero || offset + width / 2 > graph.LengthOf(host.Id))
            {
                Skip("openings");
                continue;
            }
            graph = graph.AddOpening(new Opening(OpeningId.New(), host.Id, kind, offset, width, Length.Mm(opening.Height),
                Length.Mm(opening.Sill ?? 0m), ElementStatus.Existing));
            openings++;
        }

        var rooms = (plan.Rooms ?? []).Select(room => new Room(RoomId.New(), Point(room.Point),
                string.IsNullOrWhiteSpace(room.Name) ? null! : room.Name.Trim(),
                Enum.TryParse<RoomType>(room.Type, true, out var type) && Enum.IsDefined(type) ? type : RoomType.Unspecified)
            { CeilingHeight = room.CeilingHeight is { } height ? Length.Mm(height) : null })
            .ToImmutableDictionary(room => room.Id);
        // Rooms whose point lies in no space the walls enclose, or in one another room already
        // took, are dropped; enclosed spaces without a room get a blank one.
        var reconciled = RoomDetection.Reconcile(graph, rooms);
        var kept = reconciled.Keys.Count(rooms.ContainsKey);
        if (rooms.Count > kept) Skip("rooms", rooms.Count - kept);

        var catalog = FixtureCatalog.BuiltIn();
        var fixtures = ImmutableDictionary.CreateBuilder<FixtureId, Fixture>();
        foreach (var item in plan.Items ?? [])
        {
            if (catalog.ForRemplanner(item.Code) is not { } fixtureType)
            {
                Skip(item.Code);
                continue;
            }
            var fixture = Fixture.Create(fixtureType, Point(item.Position)) with { Rotation = item.Rotation ?? 0, Label = item.Label! };
            if (item.Width > 0 && item.Depth > 0) fixture = fixture with { Width = Length.Mm(item.Width.Value), Depth = Length.Mm(item.Depth.Value) };
            fixtures.Add(fixture.Id, fixture);
        }

        var panels = ImmutableDictionary.CreateBuilder<PlanObjectId, PlanObject>();
        foreach (var panel in plan.Panels ?? [])
        {
            var item = PlanObject.Create(PlanObjectKind.ElectricalPanel, Point(panel.Position)) with { Rotation = panel.Rotation ?? 0, Label = panel.Label };
            panels.Add(item.Id, item);
        }

        var floor = project.Floors[0];
        var variant = floor.Active with { Walls = graph, Rooms = reconciled, Fixtures = fixtures.ToImmutable(), Objects = panels.ToImmutable() };
        project = project.UpdateFloor(floor.Id, level => level with { Variants = [variant] });
        return new RemplannerImportResult(project, [.. skipped.Select(pair => new SkippedKind(pair.Key, pair.Value))])
        {
            Walls = lines.Count,
            Openings = openings,
            Rooms = kept,
            Fixtures = fixtures.Count,
            Panels = panels.Count,
        };
    }

    private static PlanPoint Point(decimal[] point) => point.Length == 2
        ? PlanPoint.Mm(point[0], point[1])
        : throw new RemplannerImportException("A Remplanner point must be [x, y].");

    private sealed record PlanDto(int Version, string? Name = null, decimal? CeilingHeight = null,
        List<WallDto>? Walls = null, List<OpeningDto>? Openings = null, List<RoomDto>? Rooms = null,
        List<ItemDto>? Items = null, List<PanelDto>? Panels = null)
    {
        [JsonExtensionData] public Dictionary<string, JsonElement>? Other { get; init; }
    }

    private sealed record WallDto(string Id, decimal[] Start, decimal[] End, decimal Thickness, decimal? Height = null, string? Material = null);

    private sealed record OpeningDto(string Wall, string Type, decimal Offset, decimal Width, decimal Height, decimal? Sill = null);

    private sealed record RoomDto(decimal[] Point, string? Name = null, string? Type = null, decimal? CeilingHeight = null);

    private sealed record ItemDto(string Code, decimal[] Position, double? Rotation = null, decimal? Width = null, decimal? Depth = null, string? Label = null);

    private sealed record PanelDto(decimal[] Position, double? Rotation = null, string? Label = null);
}
