using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.Services;

/// <summary>The contour a designer described in numbers: the
/// lengths of its walls — or its vertices outright — and, when the last
/// meeting is not right angled, the corner angle instead.</summary>
public sealed record RoomRequest(IReadOnlyList<RoomSide> Sides,
                                 bool Close,
                                 IReadOnlyList<Length>? Diagonals = null)
{
    /// <summary>The room itself. With <paramref name="Diagonals"/> the walls
    /// are placed from the first of them, so the contour is the one drawn —
    /// never a sloppier chain of walls that merely measures the same. Without
    /// them it is the chain of walls, closing the room on itself when asked.</summary>
    public RoomContour ContourFrom(PlanPoint start) =>
        Diagonals is { Count: > 0 }
            ? RoomContour.FromDiagonals(start, Sides, Diagonals)
            : RoomContour.Walk(start, Sides, Close);
}
