/*
 * Holds the immutable building-services model: components with sizes and a price, plus the
 * aggregate of routes, components and hydraulic paths. Each record checks itself with an IsValid
 * range check, and the aggregate's check combines them. RemoveElements returns a new aggregate
 * without the removed items. It also rewrites surviving routes so they no longer depend on what
 * was removed.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace ZenriZo.Domain.Model;

public sealed record ServiceComponent(
    ServiceComponentId Id,
    string Name,
    ServiceSystem System,
    ServiceComponentKind Kind,
    ServicePoint Position)
{
    /// <summary>
    /// The defaults for size, count, product and price all fall inside the IsValid ranges below, so
    /// they never make a component invalid on their own.
    /// </summary>
    public decimal Diameter { get; init; } = 20m;
    public int Count { get; init; } = 1;
    public decimal Width { get; init; } = 100m;
    public decimal Depth { get; init; } = 100m;
    public decimal Height { get; init; } = 100m;
    public string Product { get; init; } = "";
    public decimal Price { get; init; } = 0m;
    public bool Accessible { get; init; } = true;

    /// <summary>
    /// Every bound is inclusive. For example, a Diameter of 0.5 or 3001 fails, while 1 and 3000
    /// pass.
    /// </summary>
    public bool IsValid =>
        Id.Value != Guid.Empty
        && Name is { Length: > 0 and <= 200 }
        && Enum.IsDefined(System)
        && Enum.IsDefined(Kind)
        && Position is { IsValid: true }
        && Diameter is >= 1 and <= 3000
        && Count is >= 1 and <= 10_000
        && Width is >= 1 and <= 100_000
        && Depth is >= 1 and <= 100_000
        && Height is >= 1 and <= 100_000
        && Product is { Length: <= 500 }
        && Price is >= 0 and <= 1_000_000_000;
}

public sealed record BuildingServices
{
    public ImmutableArray<ServiceRoute> Routes { get; init; }
    public ImmutableArray<ServiceComponent> Components { get; init; }
    public ImmutableArray<HydraulicPath> HydraulicPaths { get; init; }

    /// <summary>
    /// Structurally valid: counts bounded, every route, component and hydraulic path valid, ids unique.
    /// </summary>
    public bool IsValid =>
        !Routes.IsDefault
        && Routes.Length <= 2000
        && Routes.All(route => route is not null && route.IsValid)
        && Routes.Select(route => route.Id).Distinct().Count() == Routes.Length
        && !Components.IsDefault
        && Components.Length <= 4000
        && Components.All(component => component is not null && component.IsValid)
        && Components.Select(component => component.Id).Distinct().Count() == Components.Length
        && !HydraulicPaths.IsDefault
        && HydraulicPaths.Length <= 256
        && HydraulicPaths.All(path => path is not null && path.IsValid)
        && HydraulicPaths.Select(path => path.Id).Distinct().Count() == HydraulicPaths.Length;

    /// <summary>
    /// Starting from empty arrays rather than default ones lets a freshly built instance pass the
    /// IsDefault checks in IsValid.
    /// </summary>
    public BuildingServices()
    {
        Routes = ImmutableArray<ServiceRoute>.Empty;
        Components = ImmutableArray<ServiceComponent>.Empty;
        HydraulicPaths = ImmutableArray<HydraulicPath>.Empty;
    }

    /// <summary>
    /// Removes the given components and routes. Surviving routes get their points
    /// resolved against the given variant, and anchors that point at removed
    /// fixtures or components are cleared.
    /// </summary>
    public BuildingServices RemoveElements(
        PlanVariant before,
        System.Collections.Generic.IEnumerable<FixtureId> fixtures,
        System.Collections.Generic.IEnumerable<ServiceRouteId> routes,
        System.Collections.Generic.IEnumerable<ServiceComponentId> components)
    {
        // Fixture and component ids are stored as raw values, so a single anchor element value can
        // be tested against whichever set applies.
        var removedFixtures = fixtures.Select(id => id.Value).ToHashSet();
        var removedComponents = components.Select(id => id.Value).ToHashSet();
        var removedRoutes = routes.ToHashSet();

        // A null anchor counts as not removed, so it stays null.
        bool Removed(ServiceAnchor anchor) => anchor is not null
            && (anchor.IsFixture ? removedFixtures : removedComponents).Contains(anchor.Element);

        // HydraulicPaths is carried over unchanged by the with-expression. Each surviving route
        // gets ResolvedPoints from the given variant, even when neither of its anchors was
        // removed. An anchor is set to null only when it points at a removed fixture or component.
        return this with
        {
            Components = Components.Where(component => !removedComponents.Contains(component.Id.Value)).ToImmutableArray(),
            Routes = Routes
                .Where(route => !removedRoutes.Contains(route.Id))
                .Select(route => route with
                {
                    Points = route.ResolvedPoints(before),
                    Start = Removed(route.Start) ? null : route.Start,
                    End = Removed(route.End) ? null : route.End
                })
                .ToImmutableArray()
        };
    }
}
