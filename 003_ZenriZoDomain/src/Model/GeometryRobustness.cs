/*
 * Holds immutable records for electrical protection evidence, bathroom equipment data, route and
 * component identifiers, and 3D service points. The records with IsValid check enum membership,
 * text lengths and numeric bounds. The nullable flags let a value be absent. ServicePoint measures
 * distance by combining a plan distance from Vec2 with the height difference.
 */
using System;

using ZenriZo.Domain.Geometry;

namespace ZenriZo.Domain.Model
{
    public sealed record ElectricalSafety
    {
        public ElectricalProtectiveMeasure Measure { get; init; }
        public bool? NeutralDisconnection { get; init; }
        public bool? ProtectiveEarth { get; init; }
        public bool? SpecialMeasureVerified { get; init; }
        public bool? RcdCompatible { get; init; }
        public string Evidence { get; init; } = "";

        /// <summary>
        /// True only when Measure is a declared enum member and Evidence is non-null with at most
        /// 2000 characters; the nullable flags are never checked.
        /// </summary>
        public bool IsValid => Enum.IsDefined(Measure)
            && Evidence is not null && Evidence.Length <= 2000;
    }

    public sealed record BathroomEquipment
    {
        public BathroomEquipmentRole Role { get; init; }
        public string IngressProtection { get; init; } = "";
        public decimal SupplyVoltage { get; init; }
        public bool DirectCurrent { get; init; }
        public bool? Fixed { get; init; }
        public bool? PermanentConnection { get; init; }
        public bool? BasicProtectionVerified { get; init; }
        public bool? ApprovedZone0 { get; init; }
        public bool? ApprovedZone1 { get; init; }
        public bool? PowerSourceOutside01 { get; init; }
        public bool? RazorStandardVerified { get; init; }
        public bool? DirectSplashPossible { get; init; }
        public string Evidence { get; init; } = "";

        /// <summary>
        /// Rejects undeclared roles, over-long text and voltages outside 0 to 1000 inclusive; the
        /// flags play no part.
        /// </summary>
        public bool IsValid => Enum.IsDefined(Role)
            && IngressProtection is not null && IngressProtection.Length <= 100
            && SupplyVoltage >= 0m && SupplyVoltage <= 1000m
            && Evidence is not null && Evidence.Length <= 2000;
    }
    public readonly record struct ServiceRouteId(Guid Value)
    {
        /// <summary>
        /// Each call wraps a fresh random Guid, so ids from separate calls differ.
        /// </summary>
        public static ServiceRouteId New() => new(Guid.NewGuid());
    }

    public readonly record struct ServiceComponentId(Guid Value)
    {
        public static ServiceComponentId New() => new(Guid.NewGuid());
    }

    public sealed record ServicePoint(decimal X, decimal Y, decimal Z)
    {
        /// <summary>
        /// Z allows a much narrower range than X and Y; JsonIgnore keeps this derived value out of
        /// JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsValid => X is >= -1000000000m and <= 1000000000m &&
            Y is >= -1000000000m and <= 1000000000m &&
            Z is >= -100000m and <= 100000m;
        /// <summary>
        /// Drops Z and converts to double, so plan geometry works without decimal precision.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ZenriZo.Domain.Geometry.Vec2 PlanPoint => new((double)X, (double)Y);
        public decimal DistanceTo(ServicePoint other)
        {
            // Combines the plan distance with the height difference by Pythagoras; a plan distance
            // of 5 and a Z gap of 12 gives 13.
            double d = ZenriZo.Domain.Geometry.Vec2.Distance(PlanPoint, other.PlanPoint);
            double dz = (double)(Z - other.Z);
            return (decimal)Math.Sqrt(d * d + dz * dz);
        }
    }
}
