using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

/// <summary>
/// The finish a room carries on each surface: <b>the code</b>, never the estimate.
/// </summary>
/// <remarks>
/// The code here is the same stable key the measurement tool writes into each returned element's
/// finish — our own code, never a printer's wording. A code naming a finish that is
/// not in the library is not a special case to defend against: prices are resolved through the
/// library, so it prices to nothing and remains an unpriced line on the takeoff.
///
/// <para>
/// The four walls of a room are one code, because the hall is laid with one roll laid around its
/// perimeter. A room whose walls carry different finishes is represented by giving them the same
/// code or by pricing it by hand; the estimate is a judgement and the join does not invent one.
/// </para>
/// </remarks>
public sealed record RoomFinish(
    string? Floor,
    string? Walls,
    string? Skirting)
{
    /// <summary>The finish of every surface; nothing on the takeoff, no default.</summary>
    public static readonly RoomFinish ByType = new((string?)null, (string?)null, (string?)null);

    /// <summary>
    /// The ceiling finish of this room, or <see langword="null"/> when none has been read.
    /// </summary>
    public string? Ceiling { get; init; }

    /// <summary>
    /// How the ceiling is subdivided into continuous runs of one finish and one height, measured
    /// by the tool from the cased openings the ceiling clears. Empty when no such subdivision has
    /// been carried in — <see cref="Ceiling"/> alone is then the whole of it — so it is never
    /// invented.
    /// </summary>
    public ImmutableArray<CeilingZone> CeilingZones { get; init; } = ImmutableArray<CeilingZone>.Empty;

    /// <summary>
    /// The finish of the plaster cornice moulding, which is a surface of its own.
    /// <see langword="null"/> when no cornice was read, so no plaster is invented.
    /// </summary>
    public string? Cornice { get; init; }

    /// <summary>
    /// The finish of the wall below the dado line, set off from the wall above by a chair rail —
    /// two fields of one room: the field down to it, and the upper field that meets the ceiling,
    /// each with its own coating. <see langword="null"/> when the wall carries no rail.
    /// </summary>
    public string? LowerWalls { get; init; }

    /// <summary>
    /// The height at which that lower field stops. Zero in <see cref="ByType"/> mode and where
    /// the rule was not read.
    /// </summary>
    public ZenriZo.Domain.Units.Length LowerWallHeight { get; init; }

    /// <summary>
    /// The wall, divided: one finish over a <i>named</i> span or an explicit metre range, for
    /// walls that change between clauses rather than running one finish from corner to corner.
    /// </summary>
    /// <remarks>
    /// Empty in <see cref="ByType"/> mode and where none was read.
    /// </remarks>
    public ImmutableArray<WallFinishSection> WallSections { get; init; } = ImmutableArray<WallFinishSection>.Empty;

    /// <summary>
    /// The wallpaper these wall finishes are laid from: roll, the pattern's repeat and how it
    /// advances, and the trim. <see cref="WallpaperSettings.Default"/> where none was set — the
    /// 106 cm roll, with no repeat to match.
    /// </summary>
    public WallpaperSettings Wallpaper { get; init; } = WallpaperSettings.Default;

    /// <summary>
    /// The tiling these floor finishes are laid from: size, joint allowance and waste.
    /// <see langword="null"/> where none was set.
    /// </summary>
    /// <remarks>
    /// These are the installer's numbers, not the tool's: the toolkit reports what received a
    /// finish and nothing about the tile that covers it.
    /// </remarks>
    public TilingSettings? FloorLayout { get; init; }

    /// <summary>
    /// The floor, registered: one code over a <i>named</i> rectangle or polygon, for floors that
    /// change between bays rather than running one code end to end. Empty where none was read or
    /// keyed.
    /// </summary>
    public ImmutableArray<FloorFinishZone> FloorZones { get; init; } = ImmutableArray<FloorFinishZone>.Empty;

    /// <summary>
    /// Whether the floor is laid with a separate floor-joint profile.
    /// </summary>
    public bool WithFloorJointProfile { get; init; }

    /// <summary>
    /// The wall tiling: size, joint allowance and waste. <see langword="null"/> where none was
    /// set.
    /// </summary>
    /// <remarks>
    /// The toolkit reports an area and nothing about the tile that will cover it; the joint
    /// allowance and the waste are the installer's.
    /// </remarks>
    public TilingSettings? WallTiles { get; init; }

    /// <summary>The code the surface carries, or <see langword="null"/> when none was read.</summary>
    public string? For(FinishSurface surface) => surface switch
    {
        FinishSurface.Floor => Floor,
        FinishSurface.Walls => Walls,
        FinishSurface.Skirting => Skirting,
        FinishSurface.Ceiling => Ceiling,
        _ => Cornice
    };

    /// <summary>This finish with one surface's code replaced.</summary>
    public RoomFinish With(FinishSurface surface, string? code) => surface switch
    {
        FinishSurface.Floor => this with { Floor = code },
        FinishSurface.Walls => this with { Walls = code },
        FinishSurface.Skirting => this with { Skirting = code },
        FinishSurface.Ceiling => this with { Ceiling = code },
        _ => this with { Cornice = code }
    };
}
