using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Geometry;

/// <summary>A work centre: a fixture and its front point.</summary>
public sealed record WorkCentre(Fixture Fixture, Vec2 Front);

/// <summary>One leg of the work triangle between two work centres.</summary>
public sealed record KitchenLeg(WorkCentre From, WorkCentre To, decimal Millimetres,
    decimal Intrusion, bool CrossesWall);
