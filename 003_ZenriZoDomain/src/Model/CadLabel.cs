/*
 * A text label on a named layer, valid when it has a non-empty layer, a valid point, text of at
 * most 4000 characters, a finite positive height and a rotation magnitude of at most 36,000.
 */
using System;

namespace ZenriZo.Domain.Model;

public sealed record CadLabel(string Layer, CadPoint Point, string Text, double Height, double Rotation)
{
    public bool IsValid =>
        Layer is { Length: >= 1 and <= 255 }
        && Point?.IsValid == true
        && Text is { Length: <= 4000 }
        && double.IsFinite(Height)
        && Height is > 0d and <= 1_000_000_000d
        && double.IsFinite(Rotation)
        && Math.Abs(Rotation) <= 36_000d;
}
