using System.Collections.Immutable;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

/// <summary>De catalogus-rij: hoe een materiaal geverpakt wordt.</summary>
public sealed record CatalogMaterial(
    string Code, string Name, string Unit,
    decimal Package, string PackageName, decimal WastePercent)
{
    /// <summary>Afwijkende nawerkbreedte (cm), uit het materiaalwerkblad.</summary>
    public decimal? Bar { get; init; }
}

/// <summary>Eén materiaalverbruik van een werkpost. <see cref="Cut"/>
/// geeft aan of de hoeveelheid in de optimizer gaat — juiste lengtes bij de
/// juiste materialen.</summary>
public sealed record MaterialUse(string Material, Formula Amount, string Source)
{
    /// <summary>
    /// Defaults to false, so a use built without setting Cut stays out of the optimizer. Because it
    /// is an init-only property rather than a positional parameter, it can only be set in an object
    /// initializer or a with-expression. It still counts in record equality: two uses with the same
    /// material, amount and source differ when only Cut differs.
    /// </summary>
    public bool Cut { get; init; }
}

/// <summary>Eén werkpost uit de catalogus.</summary>
public sealed record CatalogWork(
    string Code, string Name, string Unit,
    Stage Stage, WorkScope Scope, Formula Quantity,
    ImmutableArray<RoomType> RoomTypes,
    ImmutableArray<MaterialUse> Materials)
{
    /// <summary>Laagdikte-grenzen uit hetzelfde lagenblad: het dunste
    /// product dat de laag maakt en de eigen grenzen daarvan.</summary>
    public LayerLimits? LayerLimits { get; init; }

    /// <summary>Of deze werkpost in <paramref name="type"/> hoort —
    /// een leeg raster betekent <b>alle ruimtes</b>.</summary>
    public bool AppliesTo(RoomType type) =>
        RoomTypes.IsEmpty || RoomTypes.Contains(type);
}

/// <summary>Dunste product dat een laag maakt, en de grenzen daarvan
/// uit het lagenblad des verkopers.</summary>
/// <param name="Minimum">Minimumdikte per aanbrengen (mm).</param>
/// <param name="Maximum">Maximumdikte per aanbrengen (mm).</param>
/// <param name="Product">Het product, bijvoorbeeld "Chapecote Vloermortel".</param>
/// <param name="Source">Het blad zelf, voor de onderbouwing.</param>
/// <param name="UnderTileMinimum">Als <paramref name="Product"/> een
/// afwijkend productblad heeft: de grens daarvan tot de tegel erop gelegd mag
/// worden.</param>
public sealed record LayerLimits(
    decimal Minimum, decimal Maximum,
    string Product, string Source,
    decimal? UnderTileMinimum = null);

/// <summary>De sjablonen.</summary>
public sealed record EstimateTemplate(
    string Code, string Name, ImmutableArray<string> Works);
