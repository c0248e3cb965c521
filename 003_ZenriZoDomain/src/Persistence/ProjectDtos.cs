/*
 * Immutable records carrying cable routes and switch-to-light links for persistence.
 */
using System;
using System.Collections.Generic;
using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Persistence
{
    /// <summary>
    /// Installation defaults to null when omitted, and record equality compares the Points list by
    /// reference, not by contents.
    /// </summary>
    internal sealed record CableRouteDto(
        Guid Id, Guid Circuit, List<RoutePointDto> Points,
        decimal Elevation, decimal StartElevation, decimal EndElevation,
        Guid? StartFixture, Guid? EndFixture, Guid? StartPanel,
        decimal ReservePercent, bool InConduit, bool InChase,
        CableRouteInstallation? Installation = null);

    /// <summary>
    /// One switch Guid paired with the Guids of the lights it controls.
    /// </summary>
    internal sealed record LightingLinkDto(Guid Switch, List<Guid> Lights);
}
