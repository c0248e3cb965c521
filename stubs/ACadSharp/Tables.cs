// A stand-in for ACadSharp's layer and block tables, written for this project: only what CadImport calls.
using ACadSharp.Entities;
using CSMath;

namespace ACadSharp.Tables;

/// <summary>Layer state flags (DXF group 70 of a LAYER entry).</summary>
[Flags]
public enum LayerFlags
{
    None = 0,
    Frozen = 1,
    FrozenNewViewports = 2,
    Locked = 4,
}

public sealed class Layer(string name)
{
    public string Name { get; } = name;

    /// <summary>False when the layer is switched off (a negative colour number in the table).</summary>
    public bool IsOn { get; internal set; } = true;

    public LayerFlags Flags { get; internal set; }
}

/// <summary>A block definition: its base point and the entities it holds.</summary>
public sealed class BlockRecord(string name, Block block)
{
    public string Name { get; } = name;
    public Block BlockEntity { get; } = block;
    public List<Entity> Entities { get; } = [];
}

/// <summary>The BLOCK entity opening a definition.</summary>
public sealed class Block(XYZ basePoint)
{
    public XYZ BasePoint { get; } = basePoint;
}
