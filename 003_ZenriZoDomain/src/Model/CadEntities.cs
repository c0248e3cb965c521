/*
 * Models an imported CAD drawing and its placement on the plan. CadDrawing holds the parsed
 * strokes, labels and warnings, and it derives its layer list from them. CadReference puts a
 * drawing on the plan with a millimetres-per-unit scale and an origin. Its Point method and
 * FitsPlan use the same mapping: scale each coordinate, then add X to the origin and subtract Y
 * from it. FitsPlan calls IsValid first, so it never reads a null drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

public sealed record CadDrawing(
    string SourceName,
    string Units,
    decimal? SuggestedMillimetresPerUnit,
    ImmutableArray<CadStroke> Strokes,
    ImmutableArray<CadLabel> Labels,
    ImmutableArray<string> Warnings)
{
    public ImmutableHashSet<string> InitiallyHiddenLayers { get; init; } = ImmutableHashSet.Create<string>(StringComparer.Ordinal);

    /// <summary>
    /// The summed point count is taken as a long, so a large total cannot overflow before it is
    /// compared with the 200,000 limit.
    /// </summary>
    public bool IsValid =>
        SourceName is { Length: >= 1 and <= 255 }
        && Units is { Length: <= 100 }
        && SuggestedMillimetresPerUnit is null or (> 0m and <= 1_000_000m)
        && !Strokes.IsDefault
        && Strokes.Length <= 50_000
        && Strokes.All(static stroke => stroke is not null && stroke.IsValid)
        && Strokes.Sum(static stroke => (long)stroke.Points.Length) <= 200_000
        && !Labels.IsDefault
        && Labels.Length <= 10_000
        && Labels.All(static label => label is not null && label.IsValid)
        && !Warnings.IsDefault
        && Warnings.Length <= 500
        && Warnings.All(static warning => warning is not null && warning.Length <= 1_000)
        && Layers.Take(5_001).Count() <= 5_000
        && InitiallyHiddenLayers is not null
        && InitiallyHiddenLayers.Count <= 5_000
        && InitiallyHiddenLayers.All(layer => layer is { Length: >= 1 and <= 255 });

    /// <summary>
    /// Layer names from strokes and labels, with duplicates removed and sorted in ordinal order.
    /// The list is rebuilt on every enumeration.
    /// </summary>
    public IEnumerable<string> Layers =>
        Strokes.Select(static stroke => stroke.Layer)
            .Concat(Labels.Select(static label => label.Layer))
            .Distinct(StringComparer.Ordinal)
            .Order(StringComparer.Ordinal);
}

public sealed record CadReference(CadDrawing Drawing, decimal MillimetresPerUnit, PlanPoint Origin)
{
    public string? SourceAttachment { get; init; }
    public ImmutableHashSet<string> HiddenLayers { get; init; } = ImmutableHashSet.Create<string>(StringComparer.Ordinal);
    public bool IsVisible { get; init; } = true;
    public double Opacity { get; init; } = 0.5d;
    public bool ProjectToPlane { get; init; }

    /// <summary>
    /// Y is subtracted, so an upward CAD axis points down on the plan. Example: origin (100, 100),
    /// scale 10, point (2, 3) gives (120, 70).
    /// </summary>
    public PlanPoint Point(CadPoint point) => PlanPoint.Mm(
        Origin.X + (decimal)point.X * MillimetresPerUnit,
        Origin.Y - (decimal)point.Y * MillimetresPerUnit);

    public bool IsValid =>
        Drawing is not null
        && Drawing.IsValid
        && MillimetresPerUnit is >= 0.000001m and <= 1_000_000m
        && Origin.X is >= -1_000_000_000m and <= 1_000_000_000m
        && Origin.Y is >= -1_000_000_000m and <= 1_000_000_000m
        && HiddenLayers is not null
        && HiddenLayers.Count <= 5_000
        && HiddenLayers.All(static layer => layer is { Length: >= 1 and <= 255 })
        && double.IsFinite(Opacity)
        && Opacity is >= 0d and <= 1d;

    public bool FitsPlan()
    {
        if (!IsValid) return false;
        // Each label height, once scaled, must be at most 1,000,000 mm. Every stroke point and
        // label anchor, once mapped, must stay within ±1,000,000,000 mm.
        return Drawing.Labels.All(label => label.Height * (double)MillimetresPerUnit <= 1_000_000d)
            && Drawing.Strokes.SelectMany(static stroke => stroke.Points)
            .Concat(Drawing.Labels.Select(static label => label.Point))
            .All(point => Math.Abs(Origin.X + (decimal)point.X * MillimetresPerUnit) <= 1_000_000_000m
                && Math.Abs(Origin.Y - (decimal)point.Y * MillimetresPerUnit) <= 1_000_000_000m);
    }
}
