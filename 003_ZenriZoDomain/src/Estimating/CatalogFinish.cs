/*
 * Describes catalog finishing materials and the default finish code for each surface.
 * FinishDefaults.For turns a FinishSurface into its configured default code.
 */
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>One finishing material from the catalog.</summary>
public sealed record CatalogFinish(string Code, FinishSurface Surface, string Name, string Color, ImmutableArray<string> Works)
{
    public ColorSwatch? Swatch { get; init; }
    public string ColorBaseCode { get; init; }
    public string ColorBaseName { get; init; }
}

/// <summary>Default finish per surface.</summary>
public sealed record FinishDefaults(string Floor, string Walls, string Skirting)
{
    public string Ceiling { get; init; }
    public string Cornice { get; init; }

    /// <summary>
    /// Floor, Walls, Skirting and Ceiling map to their own properties. Every other surface value
    /// falls through to Cornice. Ceiling and Cornice are null unless set at init.
    /// </summary>
    public string For(FinishSurface surface) => surface switch
    {
        FinishSurface.Floor => Floor,
        FinishSurface.Walls => Walls,
        FinishSurface.Skirting => Skirting,
        FinishSurface.Ceiling => Ceiling,
        _ => Cornice
    };
}
