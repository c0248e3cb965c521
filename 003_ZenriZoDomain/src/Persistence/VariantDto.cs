/*
 * Groups an identifier, a name and lists of nested data records into one positional record.
 */
using System.Text.Json;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// Id through Openings must be passed; every later parameter defaults to null, so code reading it
/// must handle null as well as empty.
/// </summary>
internal sealed record VariantDto(
    Guid Id,
    string Name,
    List<NodeDto> Nodes,
    List<WallDto> Walls,
    List<OpeningDto> Openings,
    List<DimensionDto>? Dimensions = null,
    List<PlanObjectDto>? Objects = null,
    List<HeightMarkDto>? HeightMarks = null,
    List<NoteDto>? Notes = null,
    List<RoomDto>? Rooms = null,
    List<FixtureDto>? Fixtures = null,
    ElectricalDto? Electrical = null,
    List<PassageDto>? Passages = null,
    ServiceLayoutDto? Services = null,
    ZenriZo.Domain.Model.PlanCheckSettings? CheckSettings = null,
    List<ZenriZo.Domain.Estimating.ProfileCutList>? ProfileCuts = null);
