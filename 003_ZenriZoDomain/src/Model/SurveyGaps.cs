using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Model;

/// <summary>
/// What is still missing from the survey of a room, and the gate for doing the numbers:
/// a count of faces without a dimension, a count of faces without a survey, and
/// whether the ceiling height is missing. The room passes the gate when both counts
/// are zero and a height is known.
/// </summary>
public sealed record SurveyGaps(
    int Faces,
    int FacesWithoutDimension,
    int FacesWithoutSurvey,
    bool HeightMissing)
{
    /// <summary>
    /// The total face count plays no part in the gate, so a room with no faces passes as soon as a
    /// height is known.
    /// </summary>
    public bool IsComplete => FacesWithoutDimension == 0 && FacesWithoutSurvey == 0 && !HeightMissing;

    /// <summary>
    /// The aggregation of one plan against the room under the cursor. The outline is
    /// the room's answer before this gate. HEIGHT: the room's own ceiling height OR a
    /// height mark with a ceiling height inside the outline; when neither comes, the
    /// height is reported as missing.
    /// </summary>
    public static SurveyGaps Of(PlanVariant plan, Room room, DetectedRoom outline)
    {
        // Faces come from the to-be geometry, so the dimensions and surveys are checked against
        // the planned walls.
        var geometry = WallGeometry.Build(plan.Walls, PlanView.ToBe, Length.Zero);
        // A dimension covers one wall and one side only. A dimension on the left face does not
        // cover the right one, and duplicates collapse in the set.
        var dimensioned = plan.Dimensions.Values.OfType<WallDimension>()
                              .Select(d => (d.Wall, d.Side)).ToHashSet();
        var faces = RoomFaces.Of(plan.Walls, geometry, outline);
        // One height mark with a ceiling height inside the outline is enough. The room's own
        // height makes the marks irrelevant.
        var heighted = room.CeilingHeight is not null || plan.HeightMarks.Values.Any(mark
            => mark.CeilingHeight is not null && outline.Contains(mark.Position.ToVec2()));

        // Any side other than Left reads the right survey.
        return new SurveyGaps(
            Faces: faces.Count,
            FacesWithoutDimension: faces.Count(f => !dimensioned.Contains((f.Wall.Id, f.Face.Side))),
            FacesWithoutSurvey: faces.Count(f => (f.Face.Side == WallSide.Left
                                                    ? f.Wall.LeftSurvey : f.Wall.RightSurvey) is null),
            HeightMissing: !heighted);
    }
}
