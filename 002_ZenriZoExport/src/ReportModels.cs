namespace ZenriZo.Export;

/// <summary>The paper sizes the reports can be printed on.</summary>
public enum PaperSize
{
    /// <summary>ISO A4: 210 mm by 297 mm.</summary>
    A4,

    /// <summary>ISO A3: 297 mm by 420 mm.</summary>
    A3,

    /// <summary>ISO A1: 594 mm by 841 mm.</summary>
    A1,
}

/// <summary>Which way up the sheet is printed.</summary>
public enum PaperOrientation
{
    /// <summary>Taller than it is wide.</summary>
    Portrait,

    /// <summary>Wider than it is tall.</summary>
    Landscape,
}

/// <summary>How a report line's text is treated.</summary>
public enum ReportRowKind
{
    /// <summary>An ordinary data line.</summary>
    Normal,

    /// <summary>A shaded section heading.</summary>
    Heading,

    /// <summary>A strong line under a table, e.g. its total.</summary>
    Total,
}

/// <summary>How a table cell's text is aligned and formatted.</summary>
public enum CellKind
{
    /// <summary>Left-aligned running text.</summary>
    Text,

    /// <summary>Centred.</summary>
    Centred,

    /// <summary>A right-aligned number.</summary>
    Number,

    /// <summary>A right-aligned monetary amount, formatted in the record's currency.</summary>
    Money,

    /// <summary>A right-aligned volume with the record's unit, three decimal places.</summary>
    Volume,

    /// <summary>Right-aligned text.</summary>
    Right,

    /// <summary>A right-aligned quantity.</summary>
    Quantity,

    /// <summary>A unit of measure beside a quantity, left-aligned.</summary>
    Unit,
}
