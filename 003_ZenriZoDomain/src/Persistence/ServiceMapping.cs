/*
 * Converts building distribution metadata to and from the document DTO and rejects loaded data
 * that fails validation. FromDto turns missing or empty lists into empty immutable arrays, then
 * calls Validate, so a bad document raises a ProjectFileException marked Corrupted instead of
 * returning a model. The PlanVariant overload adds a check that needs the plan: every route's
 * resolved points must be valid.
 */
namespace ZenriZo.Domain.Persistence;

using System.Collections.Immutable;
using ZenriZo.Domain.Model;

/// <summary>The distribution metadata stored in a project document.</summary>
internal sealed record ServiceLayoutDto(
    List<ServiceRoute> Routes,
    List<ServiceComponent> Components,
    List<HydraulicPath>? HydraulicPaths = null);

/// <summary>Moves building distribution metadata through project document DTOs.</summary>
internal static class ServiceMapping
{
    public static ServiceLayoutDto ToDto(BuildingServices services)
        => new(
            services.Routes.ToArray().ToList(),
            services.Components.ToArray().ToList(),
            services.HydraulicPaths.ToArray().ToList());

    public static BuildingServices FromDto(ServiceLayoutDto? dto)
    {
        // A null DTO or any null list yields an empty array rather than a null reference.
        var services = new BuildingServices
        {
            Routes = dto?.Routes?.Count is null or 0
                ? []
                : dto.Routes.ToArray().ToImmutableArray(),
            Components = dto?.Components?.Count is null or 0
                ? []
                : dto.Components.ToArray().ToImmutableArray(),
            HydraulicPaths = (dto?.HydraulicPaths ?? []).ToArray().ToImmutableArray(),
        };
        Validate(services);
        return services;
    }

    public static void Validate(BuildingServices services)
    {
        if (!services.IsValid)
        {
            throw new ProjectFileException(
                ProjectFileError.Corrupted, "Building service routes or components have invalid parameters.");
        }
    }

    public static void Validate(PlanVariant plan)
    {
        // Parameter validity is checked first, so point resolution runs only on services that pass
        // IsValid.
        Validate(plan.Services);
        // Resolving points can throw ArithmeticException, which is rewrapped as Corrupted with the
        // original kept as the inner exception.
        try
        {
            var route = plan.Services.Routes.FirstOrDefault(candidate =>
                candidate.ResolvedPoints(plan).Any(point => !point.IsValid));
            if (route is not null)
            {
                throw new ProjectFileException(
                    ProjectFileError.Corrupted,
                    "Resolved service connections are outside the supported coordinate range.");
            }
        }
        catch (ArithmeticException ex)
        {
            throw new ProjectFileException(
                ProjectFileError.Corrupted, "Service connection coordinates cannot be resolved.", ex);
        }
    }
}
