/*
 * Converts a whole renovation project between the in-memory domain model and the flat DTO records
 * used for the project file, in both directions. The save path starts at ToDto(Project), which
 * walks floors, their plan variants, walls, openings, dimensions and the other plan items, the
 * estimate and the optional sections. It emits every keyed collection in a fixed order so that an
 * unchanged project serialises the same way each time. The load path starts at
 * FromDto(ProjectDto), which fills in defaults for sections an older or partial file may lack. It
 * also checks references and value ranges, and raises ProjectFileException with
 * ProjectFileError.Corrupted when stored data cannot form a valid model. Paired ToDto/FromDto
 * overloads for surveys, dimensions, estimates and variants share no state and can be called in
 * any order.
 */
using System.Collections.Immutable;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

using FloorDto = ZenriZo.Domain.Persistence.FloorDto;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Stateless mapper, internal to the domain assembly; each method builds new objects and leaves its
/// input untouched, and several sibling mappings (Electrical, Service, CheckSettings, Control and
/// others) handle the sub-parts this class does not spell out.
/// </summary>
internal static class ProjectMapping
{
    /// <summary>
    /// Builds the file record for a project. Floors keep their model order, while each variant's
    /// contents are sorted inside ToDto(PlanVariant). A missing underlay or catalog is written as
    /// null. An empty custom fixture-type list is also written as null, which FromDto turns back
    /// into an empty array, so the round trip is stable. Favorite fixtures are sorted ordinally
    /// because the model holds them as a set with no order of its own.
    /// </summary>
    public static ProjectDto ToDto(Project project) => new(
        project.Name,
        new SettingsDto(
            project.Settings.DisplayUnit,
            project.Settings.MergeTolerance.Millimetres,
            project.Settings.DrawingScale,
            project.Settings.SecondaryUnit),
        project.Floors.Select(floor => new FloorDto(
            floor.Id.Value,
            floor.Name,
            floor.Elevation.Millimetres,
            floor.CeilingHeight.Millimetres,
            floor.ActiveVariant.Value,
            floor.Variants.Select(ToDto).ToList(),
            floor.Underlay is null
                ? null
                : new UnderlayDto(
                    floor.Underlay.Attachment,
                    floor.Underlay.Origin.X,
                    floor.Underlay.Origin.Y,
                    floor.Underlay.MillimetresPerPixel,
                    floor.Underlay.PixelWidth,
                    floor.Underlay.PixelHeight,
                    floor.Underlay.Opacity,
                    floor.Underlay.IsVisible),
            floor.NorthAngle,
            floor.CadReference)).ToList(),
        project.Catalog is null ? null : CatalogFile.ToDto(project.Catalog),
        ToDto(project.Estimate),
        new AlbumDto(
            project.Album.Title,
            project.Album.Subtitle,
            project.Album.Author,
            project.Album.LogoAttachment,
            project.Album.Parts.ToList(),
            project.Album.PlanPaper,
            project.Album.WithPrices,
            project.Album.TileScale),
        new CardDto(
            project.Card.Address,
            project.Card.HouseType,
            project.Card.YearBuilt,
            project.Card.Floor,
            project.Card.Storeys,
            project.Card.Notes),
        project.CustomSheets.Select(sheet => new CustomSheetDto(sheet.Id.Value, sheet.Name, sheet.View))
            .ToList(),
        project.CustomFixtureTypes.IsEmpty
            ? null
            : FixtureCatalog.ToDto(new FixtureCatalog(project.CustomFixtureTypes)),
        project.FavoriteFixtures.Order(StringComparer.Ordinal).ToList(),
        project.Control,
        project.Revisions.ToList(),
        project.ColorSwatches.ToList());

    // Stored reverse: a check rule may have been switched off.
    private static EstimateDto ToDto(EstimateSettings settings) => new(
        settings.Choices
            .OrderBy(entry => entry.Key.WorkCode, StringComparer.Ordinal)
            .ThenBy(entry => entry.Key.Room?.Value)
            .Select(entry => new PlaceValueDto<bool>(
                entry.Key.WorkCode,
                entry.Key.Room?.Value,
                entry.Value))
            .ToList(),
        new Dictionary<string, decimal>(settings.WorkPrices),
        new Dictionary<string, decimal>(settings.MaterialPrices),
        settings.ManualQuantities
            .OrderBy(entry => entry.Key.WorkCode, StringComparer.Ordinal)
            .ThenBy(entry => entry.Key.Room?.Value)
            .Select(entry => new PlaceValueDto<decimal>(
                entry.Key.WorkCode,
                entry.Key.Room?.Value,
                entry.Value))
            .ToList(),
        settings.RegionFactor,
        settings.OwnWorks
            .OrderBy(place => place.WorkCode, StringComparer.Ordinal)
            .ThenBy(place => place.Room?.Value)
            .Select(place => new PlaceValueDto<bool>(place.WorkCode, place.Room?.Value, true))
            .ToList(),
        settings.OwnMaterials.Order(StringComparer.Ordinal).ToList(),
        new Dictionary<string, string>(settings.MaterialLinks),
        settings.DisabledNorms
            .OrderBy(norm => norm.WorkCode, StringComparer.Ordinal)
            .ThenBy(norm => norm.MaterialCode, StringComparer.Ordinal)
            .Select(norm => new NormDto(norm.WorkCode, norm.MaterialCode))
            .ToList());

    /// <summary>
    /// A null estimate section reads as EstimateSettings.Empty. Choice and manual-quantity entries
    /// are rekeyed by work code plus optional room through Place. ToImmutableDictionary throws
    /// ArgumentException if two entries share the same work and room, so such a file fails to load
    /// rather than silently keeping one value.
    /// </summary>
    private static EstimateSettings FromDto(EstimateDto? dto) => dto is null
        ? EstimateSettings.Empty
        : new EstimateSettings(
            dto.Choices.Select(entry => KeyValuePair.Create(Place(entry.Work, entry.Room), entry.Value))
                .ToImmutableDictionary(),
            dto.WorkPrices.ToImmutableDictionary(),
            dto.MaterialPrices.ToImmutableDictionary(),
            dto.ManualQuantities.Select(entry => KeyValuePair.Create(Place(entry.Work, entry.Room), entry.Value))
                .ToImmutableDictionary(),
            dto.RegionFactor)
        {
            // These four sections may be absent from the file and then become empty collections.
            // Own works are read only by their work and room: the boolean stored beside each entry
            // is not consulted, so the set holds every place listed.
            OwnWorks = (dto.OwnWorks ?? []).Select(entry => Place(entry.Work, entry.Room)).ToImmutableHashSet(),
            OwnMaterials = (dto.OwnMaterials ?? []).ToImmutableHashSet(),
            MaterialLinks = (dto.MaterialLinks ?? []).ToImmutableDictionary(),
            DisabledNorms = (dto.DisabledNorms ?? []).Select(
                norm => new NormKey(norm.Work, norm.Material)).ToImmutableHashSet(),
        };

    /// <summary>
    /// Turns a stored work code and nullable room Guid into a WorkPlace key; a null room stays null
    /// rather than becoming a RoomId, matching how ToDto writes Room?.Value.
    /// </summary>
    private static WorkPlace Place(string work, Guid? room) => new(work, room is null ? null : new RoomId(room.Value));

    /// <summary>
    /// Entry point for loading: builds the Project and everything under it, and lets any
    /// ProjectFileException raised by the nested mappers end the whole load, so a partly built
    /// project is never returned.
    /// </summary>
    public static Project FromDto(ProjectDto dto)
    {
        // Settings, floors, floor variants and the active variant id are read without null checks,
        // so the file must always contain them. Lengths stored as plain millimetre numbers are
        // wrapped back through Length.Mm and PlanPoint.Mm, and the underlay origin is rebuilt from
        // its separate X and Y fields.
        return new Project(
            dto.Name,
            new ProjectSettings(
                dto.Settings.DisplayUnit,
                Length.Mm(dto.Settings.MergeTolerance),
                dto.Settings.DrawingScale)
            {
                SecondaryUnit = dto.Settings.SecondaryUnit,
            },
            [.. dto.Floors.Select(floor => new Floor(
                new FloorId(floor.Id),
                floor.Name,
                Length.Mm(floor.Elevation),
                Length.Mm(floor.CeilingHeight),
                [.. floor.Variants.Select(FromDto)],
                new VariantId(floor.ActiveVariant))
            {
                Underlay = floor.Underlay is null
                    ? null
                    : new Underlay(
                        floor.Underlay.Attachment,
                        PlanPoint.Mm(floor.Underlay.OriginX, floor.Underlay.OriginY),
                        floor.Underlay.MillimetresPerPixel,
                        floor.Underlay.PixelWidth,
                        floor.Underlay.PixelHeight,
                        floor.Underlay.Opacity,
                        floor.Underlay.IsVisible),
                NorthAngle = floor.NorthAngle,
                CadReference = CadMapping.Read(floor.CadReference),
            })])
        {
            // Each optional section falls back to a default when absent: the album to
            // AlbumSettings.Default, the card to ProjectCard.Empty, sheets, favorites and swatches
            // to empty collections, and fixture types to an empty array. Colour swatches pass
            // through ColorPalette.Validate, and control data and revisions go through
            // ControlMapping instead of being copied directly.
            Catalog = dto.Catalog is null ? null : CatalogFile.FromDto(dto.Catalog),
            Estimate = FromDto(dto.Estimate),
            Album = dto.Album is null
                ? AlbumSettings.Default
                : new AlbumSettings(
                    dto.Album.Title,
                    dto.Album.Subtitle,
                    dto.Album.Author,
                    dto.Album.Logo,
                    [.. dto.Album.Parts],
                    dto.Album.PlanPaper,
                    dto.Album.WithPrices,
                    dto.Album.TileScale),
            CustomSheets =
            [
                .. (dto.CustomSheets ?? []).Select(sheet => new CustomSheet(
                    new CustomSheetId(sheet.Id),
                    sheet.Name,
                    sheet.View)),
            ],
            Card = dto.Card is null
                ? ProjectCard.Empty
                : new ProjectCard(
                    dto.Card.Address,
                    dto.Card.HouseType,
                    dto.Card.YearBuilt,
                    dto.Card.Floor,
                    dto.Card.Storeys,
                    dto.Card.Notes),
            CustomFixtureTypes = dto.FixtureTypes is null
                ? ImmutableArray<FixtureType>.Empty
                : FixtureCatalog.FromDto(dto.FixtureTypes).Types,
            FavoriteFixtures = (dto.FavoriteFixtures ?? []).ToImmutableHashSet(),
            Control = ControlMapping.Read(dto.Control),
            ColorSwatches = ColorPalette.Validate(
                (dto.ColorSwatches ?? []).ToImmutableArray()),
            Revisions = ControlMapping.Revisions(dto.Revisions),
        };
    }

    /// <summary>
    /// Writes one plan variant. Every keyed collection (nodes, walls, openings, dimensions,
    /// objects, height marks, notes, rooms, fixtures) is ordered by id value, so the output does
    /// not depend on dictionary enumeration order. Lengths are flattened to millimetres and
    /// optional lengths become nullable numbers. Electrical, passages, services, check settings and
    /// profile cuts are delegated to their own mappings.
    /// </summary>
    private static VariantDto ToDto(PlanVariant variant) => new(
        variant.Id.Value,
        variant.Name,
        [.. variant.Walls.Nodes.Values.OrderBy(node => node.Id.Value).Select(node
            => new NodeDto(node.Id.Value, node.Position.X, node.Position.Y))],
        [.. variant.Walls.Walls.Values.OrderBy(wall => wall.Id.Value).Select(wall => new WallDto(
            wall.Id.Value,
            wall.Start.Value,
            wall.End.Value,
            wall.Thickness.Millimetres,
            wall.Alignment,
            wall.Material,
            wall.Status,
            wall.Height?.Millimetres,
            ToDto(wall.LeftSurvey),
            ToDto(wall.RightSurvey),
            wall.EndHeight?.Millimetres,
            wall.Bulge.Millimetres,
            wall.IsLoadBearing))],
        [.. variant.Walls.Openings.Values.OrderBy(opening => opening.Id.Value).Select(opening => new OpeningDto(
            opening.Id.Value,
            opening.Wall.Value,
            opening.Kind,
            opening.CenterOffset.Millimetres,
            opening.Width.Millimetres,
            opening.Height.Millimetres,
            opening.SillHeight.Millimetres,
            opening.Status,
            opening.HingeAtEnd,
            opening.SwingsLeft,
            opening.NicheDepth.Millimetres,
            opening.NicheOnLeft,
            new WindowFinishDto(opening.Window.SillBoard, opening.Window.Drip),
            new DoorFinishDto(opening.Door.Trim, opening.Door.FrameDepth.Millimetres)))],
        [.. variant.Dimensions.Values
            .OrderBy(dimension => dimension.Id.Value)
            // A constraint on a wall that no longer exists is
            // dropped; it does not describe anything left.
            .Where(dimension => dimension is not WallDimension anchor
                || variant.Walls.Walls.ContainsKey(anchor.Wall))
            .Select(ToDto)],
        [.. variant.Objects.Values.OrderBy(item => item.Id.Value).Select(item => new PlanObjectDto(
            item.Id.Value,
            item.Kind,
            item.Position.X,
            item.Position.Y,
            item.Width.Millimetres,
            item.Depth.Millimetres,
            item.Rotation,
            item.Label,
            item.Status,
            item.ElectricalPanel))],
        [.. variant.HeightMarks.Values.OrderBy(mark => mark.Id.Value)
            .Select(mark => new HeightMarkDto(
                mark.Id.Value,
                mark.Position.X,
                mark.Position.Y,
                mark.FloorLevel?.Millimetres,
                mark.CeilingHeight?.Millimetres))],
        [.. variant.Notes.Values.OrderBy(note => note.Id.Value)
            .Select(note => new NoteDto(
                note.Id.Value,
                note.Target.X,
                note.Target.Y,
                note.Shelf.X,
                note.Shelf.Y,
                note.Text,
                note.Sheet?.Value))],
        [.. variant.Rooms.Values.OrderBy(room => room.Id.Value)
            .Select(room => new RoomDto(
                room.Id.Value,
                room.Seed.X,
                room.Seed.Y,
                room.Name,
                room.Type,
                room.CeilingHeight?.Millimetres,
                room.Finish.Floor,
                room.Finish.Walls,
                room.Finish.Skirting,
                room.Finish.Ceiling,
                room.Finish.Cornice,
                WallFinishMapping.ToDto(room.Finish),
                WorkZoneMapping.ToDto(room.Rough),
                room.Lighting,
                room.Bathroom,
                room.Climate))],
        [.. variant.Fixtures.Values.OrderBy(fixture => fixture.Id.Value)
            .Select(fixture => new FixtureDto(
                fixture.Id.Value,
                fixture.Type,
                fixture.Position.X,
                fixture.Position.Y,
                fixture.Width.Millimetres,
                fixture.Depth.Millimetres,
                fixture.Rotation,
                fixture.Height.Millimetres,
                fixture.Elevation.Millimetres,
                fixture.Label,
                fixture.Places,
                fixture.PowerWatts,
                fixture.PowerFactor,
                fixture.ServiceDepth.Millimetres,
                fixture.StandsOnLegs,
                fixture.PurchasePrice,
                fixture.AttachedTo?.Value,
                fixture.LuminousFluxLumens,
                fixture.IncludedInGeneralLighting,
                fixture.Bathing,
                fixture.BathroomEquipment,
                [..fixture.Openings],
                fixture.SurfaceMaterial))],
        ElectricalMapping.ToDto(variant.Electrical),
        FurnitureAccessMapping.ToDto(variant.Passages),
        ServiceMapping.ToDto(variant.Services),
        CheckSettingsMapping.Read(variant.CheckSettings),
        [..variant.ProfileCuts]);

    /// <summary>
    /// A wall face survey is three measured lengths, bottom, middle and top, stored as millimetre
    /// numbers; a wall side without a survey stays null.
    /// </summary>
    private static FaceSurveyDto? ToDto(FaceSurvey? survey) => survey is null
        ? null
        : new FaceSurveyDto(survey.Bottom.Millimetres, survey.Middle.Millimetres, survey.Top.Millimetres);

    /// <summary>
    /// Inverse of the survey writer above: null stays null, and the three millimetre numbers are
    /// rewrapped as lengths in the same bottom, middle, top order.
    /// </summary>
    private static FaceSurvey? FromDto(FaceSurveyDto? dto) => dto is null
        ? null
        : new FaceSurvey(Length.Mm(dto.Bottom), Length.Mm(dto.Middle), Length.Mm(dto.Top));

    /// <summary>
    /// Flattens the two dimension kinds into one record tagged "free" or "wall". A free dimension
    /// fills the four endpoint coordinates and leaves wall and side null, and a wall dimension does
    /// the reverse. Any other PlanDimension subtype throws NotSupportedException, so a new kind
    /// cannot be saved until it is added here.
    /// </summary>
    private static DimensionDto ToDto(PlanDimension dimension) => dimension switch
    {
        FreeDimension free => new DimensionDto(
            free.Id.Value,
            "free",
            free.Offset.Millimetres,
            free.From.X,
            free.From.Y,
            free.To.X,
            free.To.Y,
            null,
            null),
        WallDimension wall => new DimensionDto(
            wall.Id.Value,
            "wall",
            wall.Offset.Millimetres,
            null,
            null,
            null,
            null,
            wall.Wall.Value,
            wall.Side),
        _ => throw new NotSupportedException(dimension.GetType().Name),
    };

    /// <summary>
    /// Reads a dimension by its kind tag, and each kind requires its own fields. "free" needs all
    /// four coordinates: one missing value, such as ToY null, falls through to the default arm.
    /// "wall" needs both wall id and side. An incomplete record or an unknown kind string is
    /// reported as a corrupted file.
    /// </summary>
    private static PlanDimension FromDto(DimensionDto dto) => dto.Kind switch
    {
        "free" when dto is { FromX: { } fromX, FromY: { } fromY, ToX: { } toX, ToY: { } toY } =>
            new FreeDimension(
                new DimensionId(dto.Id),
                PlanPoint.Mm(fromX, fromY),
                PlanPoint.Mm(toX, toY),
                Length.Mm(dto.Offset)),
        "wall" when dto is { Wall: { } wall, Side: { } side } =>
            new WallDimension(new DimensionId(dto.Id), new WallId(wall), side, Length.Mm(dto.Offset)),
        _ => throw new ProjectFileException(
            ProjectFileError.Corrupted,
            $"Dimension {dto.Id} of kind '{dto.Kind}' is incomplete."),
    };

    /// <summary>
    /// Rebuilds a plan variant in two stages. First the wall graph parts (nodes, walls, openings)
    /// are built and cross-checked, then the remaining plan items are attached. Ids are taken from
    /// the file unchanged, so references between items, such as an opening's wall or a fixture's
    /// AttachedTo, keep pointing at the same objects.
    /// </summary>
    private static PlanVariant FromDto(VariantDto dto)
    {
        // Nodes are keyed by their own id; ToDictionary throws ArgumentException on a repeated
        // node id, and the same holds for walls and openings below.
        var nodes = dto.Nodes.ToDictionary(
            node => new NodeId(node.Id),
            node => new WallNode(new NodeId(node.Id), PlanPoint.Mm(node.X, node.Y)));
        // A wall keeps its start and end node ids as plain references, which are not checked here;
        // the check comes after all three dictionaries exist. A missing height stays null rather
        // than defaulting to a length.
        var walls = dto.Walls.ToDictionary(
            wall => new WallId(wall.Id),
            wall => new Wall(
                new WallId(wall.Id),
                new NodeId(wall.Start),
                new NodeId(wall.End),
                Length.Mm(wall.Thickness),
                wall.Alignment,
                wall.Material,
                wall.Status,
                wall.Height is { } height ? Length.Mm(height) : null)
            {
                // Surveys, end height, bulge and the load-bearing flag are set through the
                // initializer; bulge is always present in the file and becomes a length even when
                // zero.
                LeftSurvey = FromDto(wall.LeftSurvey),
                RightSurvey = FromDto(wall.RightSurvey),
                EndHeight = wall.EndHeight is { } endHeight ? Length.Mm(endHeight) : null,
                Bulge = Length.Mm(wall.Bulge),
                IsLoadBearing = wall.IsLoadBearing,
            });
        // Window and door finish records may be absent in the file; each then falls back to the
        // Typical finish instead of null, so every loaded opening has both finishes.
        var openings = dto.Openings.ToDictionary(
            opening => new OpeningId(opening.Id),
            opening => new Opening(
                new OpeningId(opening.Id),
                new WallId(opening.Wall),
                opening.Kind,
                Length.Mm(opening.CenterOffset),
                Length.Mm(opening.Width),
                Length.Mm(opening.Height),
                Length.Mm(opening.SillHeight),
                opening.Status,
                opening.HingeAtEnd,
                opening.SwingsLeft,
                Length.Mm(opening.NicheDepth),
                opening.NicheOnLeft)
            {
                Window = opening.Window is { } window
                    ? new WindowFinish(window.SillBoard, window.Drip)
                    : WindowFinish.Typical,
                Door = opening.Door is { } door
                    ? new DoorFinish(door.Trim, Length.Mm(door.FrameDepth))
                    : DoorFinish.Typical,
            });

        // Referential check before the graph is built. Each wall's start and end nodes and each
        // opening's wall must exist in this same variant, for example a wall whose End names a
        // node absent from Nodes fails here. This keeps WallGraph from ever holding a dangling
        // reference.
        if (walls.Values.Any(wall => !nodes.ContainsKey(wall.Start) || !nodes.ContainsKey(wall.End))
            || openings.Values.Any(opening => !walls.ContainsKey(opening.Wall)))
        {
            // Reported as a corrupted file naming the variant, without saying which wall or
            // opening broke the rule.
            throw new ProjectFileException(
                ProjectFileError.Corrupted,
                $"Variant '{dto.Name}' refers to walls or nodes it does not contain.");
        }

        // Assembles the variant around the checked graph. Each optional item list that is missing
        // reads as empty and is keyed by its own id, where a repeated id throws from
        // ToImmutableDictionary. An electrical panel is kept only when incoming modules and
        // reserve percent are not negative and modules per row is above zero; ModulesPerRow 0, for
        // example, rejects the file. Room lighting and bathroom data, when present, must report
        // IsValid, and a room's finish is rebuilt from its plain fields and then given its wall
        // layout by WallFinishMapping.
        return new PlanVariant(
            new VariantId(dto.Id),
            dto.Name,
            new WallGraph(nodes.ToImmutableDictionary(), walls.ToImmutableDictionary(), openings.ToImmutableDictionary()))
        {
            // Dimensions go through FromDto(DimensionDto) and are not checked here against the
            // wall set. Fixtures are checked field by field: the type must be non-blank, width and
            // depth above zero, rotation finite, power, service depth and price not negative,
            // luminous flux between 0 and 1,000,000,000, and power factor in (0, 1], so 0.9 passes
            // while 0 or 1.2 fails. Places is raised to at least one, so 0 or -3 becomes 1.
            // Because ToImmutableDictionary enumerates at once, the first bad fixture aborts the
            // load.
            Dimensions = (dto.Dimensions ?? new())
                .Select(FromDto).Select(dimension => KeyValuePair.Create(dimension.Id, dimension)).ToImmutableDictionary(),
            Objects = (dto.Objects ?? [])
                .Select(item => KeyValuePair.Create(
                    new PlanObjectId(item.Id),
                    new PlanObject(
                        new PlanObjectId(item.Id),
                        item.Kind,
                        PlanPoint.Mm(item.X, item.Y),
                        Length.Mm(item.Width),
                        Length.Mm(item.Depth),
                        item.Rotation,
                        item.Label,
                        item.Status)
                    {
                        ElectricalPanel = item.ElectricalPanel is { } panel
                            && panel.IncomingModules >= 0
                            && panel.ModulesPerRow > 0
                            && panel.ReservePercent >= 0
                            ? panel
                            : item.ElectricalPanel is null
                                ? null
                                : throw new ProjectFileException(
                                    ProjectFileError.Corrupted,
                                    "Electrical panel dimensions are invalid."),
                    })).ToImmutableDictionary(),
            HeightMarks = (dto.HeightMarks ?? [])
                .Select(mark => KeyValuePair.Create(
                    new HeightMarkId(mark.Id),
                    new HeightMark(
                        new HeightMarkId(mark.Id),
                        PlanPoint.Mm(mark.X, mark.Y),
                        mark.FloorLevel is { } floorLevel ? Length.Mm(floorLevel) : null,
                        mark.CeilingHeight is { } ceilingHeight ? Length.Mm(ceilingHeight) : null))).ToImmutableDictionary(),
            Notes = (dto.Notes ?? [])
                .Select(note => KeyValuePair.Create(
                    new PlanNoteId(note.Id),
                    new PlanNote(
                        new PlanNoteId(note.Id),
                        PlanPoint.Mm(note.TargetX, note.TargetY),
                        PlanPoint.Mm(note.ShelfX, note.ShelfY),
                        note.Text)
                    {
                        Sheet = note.Sheet is { } sheetId ? new CustomSheetId(sheetId) : null,
                    })).ToImmutableDictionary(),
            Rooms = (dto.Rooms ?? [])
                .Select(room => KeyValuePair.Create(
                    new RoomId(room.Id),
                    new Room(
                        new RoomId(room.Id),
                        PlanPoint.Mm(room.SeedX, room.SeedY),
                        room.Name,
                        room.Type)
                    {
                        CeilingHeight = room.CeilingHeight is { } ceiling ? Length.Mm(ceiling) : null,
                        Finish = WallFinishMapping.Apply(
                            new RoomFinish(room.FloorFinish, room.WallFinish, room.SkirtingFinish)
                            {
                                Ceiling = room.CeilingFinish,
                                Cornice = room.CorniceFinish,
                            },
                            room.WallLayout),
                        Rough = WorkZoneMapping.FromDto(room.Rough),
                        Climate = ClimateMapping.Read(room.Climate),
                        Lighting = room.Lighting is { } lighting && !lighting.IsValid
                            ? throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Lighting design parameters are invalid.")
                            : room.Lighting,
                        Bathroom = room.Bathroom is { } bathroom && !bathroom.IsValid
                            ? throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Bathroom geometry parameters are invalid.")
                            : room.Bathroom,
                    })).ToImmutableDictionary(),
            Fixtures = (dto.Fixtures ?? [])
                .Select(fixture => KeyValuePair.Create(
                    new FixtureId(fixture.Id),
                    new Fixture(
                        new FixtureId(fixture.Id),
                        !string.IsNullOrWhiteSpace(fixture.Type)
                            ? fixture.Type
                            : throw new ProjectFileException(ProjectFileError.Corrupted, "Fixture type is missing."),
                        PlanPoint.Mm(fixture.X, fixture.Y),
                        fixture.Width > 0
                            ? Length.Mm(fixture.Width)
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture width must be positive."),
                        fixture.Depth > 0
                            ? Length.Mm(fixture.Depth)
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture depth must be positive."),
                        double.IsFinite(fixture.Rotation)
                            ? fixture.Rotation
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture rotation is invalid."))
                    {
                        Height = Length.Mm(fixture.Height),
                        Elevation = Length.Mm(fixture.Elevation),
                        Label = fixture.Label,
                        Places = Math.Max(1, fixture.Places),
                        PowerWatts = fixture.PowerWatts >= 0
                            ? fixture.PowerWatts
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture power cannot be negative."),
                        LuminousFluxLumens = fixture.LuminousFluxLumens is >= 0 and <= 1_000_000_000
                            ? fixture.LuminousFluxLumens
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture luminous flux is invalid."),
                        IncludedInGeneralLighting = fixture.IncludedInGeneralLighting,
                        Bathing = fixture.Bathing is { } bathing && !bathing.IsValid
                            ? throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Bathing fixture parameters are invalid.")
                            : fixture.Bathing,
                        BathroomEquipment = fixture.BathroomEquipment is { } equipment && !equipment.IsValid
                            ? throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Bathroom equipment parameters are invalid.")
                            : fixture.BathroomEquipment,
                        PowerFactor = fixture.PowerFactor > 0 && fixture.PowerFactor <= 1
                            ? fixture.PowerFactor
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture power factor is invalid."),
                        ServiceDepth = fixture.ServiceDepth >= 0
                            ? Length.Mm(fixture.ServiceDepth)
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture service depth cannot be negative."),
                        StandsOnLegs = fixture.StandsOnLegs,
                        PurchasePrice = fixture.PurchasePrice >= 0
                            ? fixture.PurchasePrice
                            : throw new ProjectFileException(
                                ProjectFileError.Corrupted,
                                "Fixture purchase price cannot be negative."),
                        AttachedTo = fixture.AttachedTo is { } attachedTo
                            ? new FixtureId(attachedTo) : null,
                        Openings = FurnitureAccessMapping.Openings(fixture.FurnitureOpenings),
                        SurfaceMaterial = fixture.SurfaceMaterial,
                    })).ToImmutableDictionary(),
            Electrical = ElectricalMapping.FromDto(dto.Electrical!),
            Services = ServiceMapping.FromDto(dto.Services!),
            CheckSettings = CheckSettingsMapping.Read(dto.CheckSettings!),
            ProfileCuts = ProfileCutting.Validate(dto.ProfileCuts),
            Passages = FurnitureAccessMapping.FromDto(dto.Passages),
        };
    }
}
