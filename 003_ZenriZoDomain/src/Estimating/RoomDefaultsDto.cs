namespace ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;

/// Acabamentos padrão por tipo de CÔMODO (v8 `ROOM_DEFAULTS`): piso,
/// paredes, rodapé e, opcionalmente, teto e sanca.
internal sealed record RoomDefaultsDto(RoomType RoomType,
    string Floor, string Walls, string Skirting,
    string Ceiling = null, string Cornice = null);
