// A stand-in for ACadSharp's CadDocument, written for this project: only what CadImport calls,
// filled by the stand-in DxfReader.
using ACadSharp.Entities;
using ACadSharp.Tables;
using ACadSharp.Types.Units;

namespace ACadSharp;

/// <summary>A drawing as read: header, layer table and the model-space entities.</summary>
public sealed class CadDocument
{
    public CadHeader Header { get; } = new();

    public IReadOnlyList<Layer> Layers => layers;

    /// <summary>Model-space entities in file order; block contents are reached through inserts.</summary>
    public IReadOnlyList<Entity> Entities => entities;

    internal readonly List<Layer> layers = [];
    internal readonly List<Entity> entities = [];
}

/// <summary>The header variables the caller reads.</summary>
public sealed class CadHeader
{
    /// <summary>$INSUNITS: the drawing unit.</summary>
    public UnitsType InsUnits { get; internal set; }
}

/// <summary>A clip boundary attached to a block insertion (SPATIAL_FILTER).</summary>
public sealed class SpatialFilter;
