/*
 * Produces bathroom safety findings for a plan. Run builds the bathroom layouts and, for each one,
 * emits room-level findings. It then hands each piece of equipment in the room to OfEquipment and
 * each cable route to OfInstallation. Every circuit that feeds that equipment or crosses zone 1 or
 * 2 goes to OfCircuit. ConfirmedSpecial and SelvLimit are shared by all three checks, so that a
 * verified SELV or separation circuit relaxes some requirements. Across the checks, an explicit
 * false usually gives an Error and an unknown (null) value a Notice.
 */
namespace ZenriZo.Domain.Checks;

using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

/// <summary>Bathroom safety checks.
/// They compare reviewed equipment data with geometry, route and installation evidence.
/// Missing evidence never produces an acceptance.</summary>
public static class BathroomChecks
{
	/// <summary>True when the fixture occupies a confirmed bathroom equipment position.</summary>
	public static bool IsEquipment(Fixture fixture, FixtureCatalog catalog)
	{
		// A Passive role excludes the fixture outright. Otherwise any equipment record qualifies.
		// Without a record, appliance, heating and ventilation types qualify, while electrics and
		// lighting types need positive power: a lamp with PowerWatts 0 and no record is not
		// equipment.
		return fixture.BathroomEquipment?.Role != BathroomEquipmentRole.Passive && (fixture.BathroomEquipment != null || catalog.Type(fixture.Type)?.Discipline is FixtureDiscipline.Appliance or FixtureDiscipline.Heating or FixtureDiscipline.Ventilation || (fixture.PowerWatts > 0 && catalog.Type(fixture.Type)?.Discipline is FixtureDiscipline.Electrics or FixtureDiscipline.Lighting));
	}

	/// <summary>Role used by the zone table; an explicit device role takes precedence over the legacy fixture symbol.</summary>
	public static BathroomEquipmentRole Role(Fixture fixture, FixtureCatalog catalog)
	{
		// A Passive or absent role falls back to the catalog symbol. An unknown type, or any
		// symbol other than socket, switch or cable outlet, maps to Load.
		return fixture.BathroomEquipment?.Role is { } role && role != BathroomEquipmentRole.Passive
			? role
			: catalog.Type(fixture.Type)?.Symbol switch
			{
				FixtureSymbol.Socket => BathroomEquipmentRole.Socket,
				FixtureSymbol.Switch => BathroomEquipmentRole.Control,
				FixtureSymbol.CableOutlet => BathroomEquipmentRole.Junction,
				_ => BathroomEquipmentRole.Load
			};
	}

	// Only a circuit whose every consumer is proven direct current may use the DC row of the SELV table.
	private static decimal SelvLimit(PlanVariant plan, ElectricalCircuit circuit)
	{
		// An empty consumer list gives the AC limit. So does any consumer id that is missing from
		// the plan or whose DirectCurrent is not true: two consumers, one DC and one without a
		// record, give SelvAc.
		return circuit.Consumers.Count > 0 && circuit.Consumers.All(id =>
			plan.Fixtures.TryGetValue(id, out var fixture)
			&& fixture.BathroomEquipment?.DirectCurrent == true)
			? BathroomRules.BuiltIn.SelvDc
			: BathroomRules.BuiltIn.SelvAc;
	}

	// Every safeguard must be explicit and verified.  Missing voltage or location evidence keeps the zone unaccepted.
	private static bool ConfirmedSpecial(PlanVariant plan, ElectricalCircuit circuit)
	{
		var safety = circuit.Safety;
		// Needs a verified flag and non-blank evidence. After that, SELV must stay at or below its
		// limit, while separation must feed exactly one existing fixture with one place, and its
		// voltage is not checked. Any other measure is never confirmed.
		return safety is { SpecialMeasureVerified: true, Evidence: { } evidence } && !string.IsNullOrWhiteSpace(evidence) &&
			((safety.Measure == ElectricalProtectiveMeasure.Selv && circuit.Voltage <= SelvLimit(plan, circuit)) || (safety.Measure == ElectricalProtectiveMeasure.Separation && circuit.Consumers.Count == 1 && plan.Fixtures.TryGetValue(circuit.Consumers.Single(), out var supplied) && supplied.Places == 1));
	}

	/// <summary>Equipment, route and circuit findings for every bathroom of the plan.</summary>
	public static IEnumerable<Problem> Run(PlanVariant plan, FixtureCatalog catalog, Length ceiling)
	{
		var layouts = BathroomLayout.Of(plan, catalog, ceiling);
		foreach (var layout in layouts)
		{
			// Unlike BathroomLayout.IsBathing used after the loop, this also requires the layout
			// to contain the fixture.
			bool IsBathing(Fixture fixture) => IsEquipment(fixture, catalog) && layout.Contains(fixture, catalog);

			Problem At(ProblemKind kind, Severity severity) => new(kind, severity, layout.Room.Id, layout.Room.Seed.ToVec2()) { Room = layout.Room.Id };

			// Every bathroom gets this notice unconditionally.
			yield return At(ProblemKind.BathroomGeometryReview, Severity.Notice);

			if (layout.MissingSourceData)
			{
				yield return At(ProblemKind.BathroomSourceMissing, Severity.Warning);
			}

			if (layout.Room.Bathroom?.BondingVerified != true)
			{
				// Unknown bonding gives a Notice and explicit false an Error.
				yield return At(ProblemKind.BathroomBonding, layout.Room.Bathroom?.BondingVerified == false ? Severity.Error : Severity.Notice);
			}

			// Materialised because it is scanned once per circuit below.
			var occupants = plan.Fixtures.Values.Where(IsBathing).ToArray();
			foreach (var fixture in occupants)
			{
				foreach (var problem in OfEquipment(plan, layout, fixture, catalog))
				{
					yield return problem;
				}
			}
			// A set, so circuits added again for zone 1 or 2 crossings run through OfCircuit only
			// once per bathroom.
			var supplied = plan.Electrical.Circuits.Values.Where(circuit => circuit.Consumers.Any(id => occupants.Any(fixture => fixture.Id == id))).Select(circuit => circuit.Id).ToHashSet();
			foreach (var route in plan.Electrical.Routes.Values)
			{
				// A route whose circuit id is not in the circuit table is skipped without any
				// finding.
				if (!plan.Electrical.Circuits.TryGetValue(route.Circuit, out var circuit))
				{
					continue;
				}
				// A zone 0 crossing is allowed only when an end fixture of the route is itself
				// supplied in zone 0, or has an insulating surface there.
				if (layout.RouteIntersects(plan, route, 0) && !SuppliesZone(plan, layout, route, circuit, catalog, [0]))
				{
					yield return new Problem(ProblemKind.BathroomRouteZero, Severity.Error, route.Id, route.ResolvedPoints(plan)[0].ToVec2()) { CircuitName = circuit.Name, BathroomZone = 0, Room = layout.Room.Id, Circuit = circuit.Id };
				}
				// These circuits get circuit checks even when no bathroom equipment hangs on them.
				if (layout.RouteIntersects(plan, route, 1) || layout.RouteIntersects(plan, route, 2))
				{
					supplied.Add(circuit.Id);
				}
				// Called for every route with a known circuit; OfInstallation itself returns
				// nothing for routes outside zones 0 to 2.
				foreach (var problem in OfInstallation(plan, layout, route, circuit, catalog))
				{
					yield return problem;
				}
			}
			// The indexer cannot miss, because every id came from the circuit table.
			foreach (var circuitId in supplied)
			{
				foreach (var problem in OfCircuit(plan, plan.Electrical.Circuits[circuitId], layout.Room))
				{
					yield return problem;
				}
			}
			if (layout.Barriers is { NeedsReview: true })
			{
				yield return At(ProblemKind.BathroomBarrierReview, Severity.Warning) with { EvaluationFailure = layout.Barriers.Failure };
			}
		}
		// Positions are matched against every outline, so a fixture in any bathroom is not
		// reported.
		foreach (var fixture in plan.Fixtures.Values.Where(fixture => BathroomLayout.IsBathing(fixture, catalog)))
		{
			if (layouts.Any(zone => zone.Outline.Contains(fixture.Position.ToVec2())))
			{
				continue;
			}
			yield return new Problem(ProblemKind.BathroomSourceOutside, Severity.Warning, fixture.Id, fixture.Position.ToVec2());
		}
	}

	/// <summary>True when one of the route's two end fixtures is supplied inside one of the given zones.</summary>
	public static bool SuppliesZone(PlanVariant plan, BathroomLayout layout, CableRoute route, ElectricalCircuit circuit, FixtureCatalog catalog, IReadOnlyCollection<int> zones)
	{
		// Both ends are tried; a null end or an id not in the plan is skipped.
		foreach (var id in new FixtureId?[] { route.StartFixture, route.EndFixture })
		{
			// The end fixture must lie inside the outline and in at least one requested zone.
			if (id is not { } fixtureId || !plan.Fixtures.TryGetValue(fixtureId, out var fixture) || !layout.Outline.Contains(fixture.Position.ToVec2()) || !zones.Any(number => layout.ZonesOf(fixture, catalog).Contains(number)))
			{
				continue;
			}
			var fixtureZones = layout.ZonesOf(fixture, catalog);
			// A fixture with an insulating surface satisfies any requested zone it sits in. For
			// example, with zones [1, 2], an insulating fixture in zone 2 returns true.
			if ((zones.Contains(0) && fixtureZones.Contains(0)) || fixture.SurfaceMaterial == ElectricalEquipmentSurfaceMaterial.Insulating)
			{
				return true;
			}
			// Otherwise zones 1 and 2 accept only a separation circuit whose single consumer is
			// this one-place fixture; verification is not checked here.
			if (zones.Any(number => number is 1 or 2 && fixtureZones.Contains(number)) && circuit.Safety?.Measure == ElectricalProtectiveMeasure.Separation && circuit.Consumers.Count == 1 && circuit.Consumers.Single() == fixture.Id && fixture.Places == 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Entry, cover and protective path findings for one cable route.</summary>
	public static IEnumerable<Problem> OfInstallation(PlanVariant plan, BathroomLayout layout, CableRoute route, ElectricalCircuit circuit, FixtureCatalog catalog)
	{
		Problem Finding(ProblemKind kind, Severity severity) => new(kind, severity, route.Id, route.ResolvedPoints(plan)[0].ToVec2()) { CircuitName = circuit.Name, Room = layout.Room.Id, Circuit = circuit.Id };

		if (!Enumerable.Range(0, 3).Any(number => layout.RouteIntersects(plan, route, number)))
		{
			yield break;
		}
		// A missing or invalid record, or an unknown boundary-wall flag, gives one notice and ends
		// the checks.
		if (route.Installation is not { IsValid: true, InZoneBoundaryWall: { } inBoundaryWall })
		{
			yield return Finding(ProblemKind.BathroomRouteInstallationMissing, Severity.Notice);
			yield break;
		}
		if (!inBoundaryWall)
		{
			yield break;
		}
		var suppliesZone = SuppliesZone(plan, layout, route, circuit, catalog, [0, 1, 2]);
		// Relaxes the entry and cover findings, but not the protective path finding.
		var confirmedSpecial = circuit.Safety?.Measure is ElectricalProtectiveMeasure.Selv or ElectricalProtectiveMeasure.Separation && ConfirmedSpecial(plan, circuit);
		if (suppliesZone && route.Installation.ZoneSupplyEntryVerified != true && !confirmedSpecial)
		{
			// Null verification gives a Notice and false an Error.
			yield return Finding(ProblemKind.BathroomRouteEntry, route.Installation.ZoneSupplyEntryVerified == false ? Severity.Error : Severity.Notice);
		}
		// Only concealed routes have cover requirements.
		if (route.Installation.Kind != CableInstallationKind.Concealed)
		{
			yield break;
		}
		var requiredCover = suppliesZone ? BathroomRules.BuiltIn.ZoneSupplyCoverMillimetres : BathroomRules.BuiltIn.OtherCircuitCoverMillimetres;
		if (route.Installation.MinimumCoverMillimetres is not { } cover)
		{
			yield return Finding(ProblemKind.BathroomRouteInstallationMissing, Severity.Notice);
			yield break;
		}
		// On a confirmed SELV or separation circuit, insufficient cover yields no error.
		if (cover < requiredCover && !confirmedSpecial)
		{
			yield return Finding(ProblemKind.BathroomRouteCover, Severity.Error) with { RequiredCoverMillimetres = requiredCover, AvailableCoverMillimetres = cover };
		}
		// This is not relaxed by confirmedSpecial, so it can appear together with the cover error
		// for a route that does not supply a zone.
		if (!suppliesZone && route.Installation.MinimumCoverMillimetres < requiredCover && route.Installation.ProtectivePathVerified != true)
		{
			yield return Finding(ProblemKind.BathroomRouteProtectivePath, route.Installation.ProtectivePathVerified == false ? Severity.Error : Severity.Notice);
		}
	}

	/// <summary>Breaker and residual current checks that do not need their own route.</summary>
	public static IEnumerable<Problem> OfCircuit(PlanVariant plan, ElectricalCircuit circuit, Room room)
	{
		// Findings are anchored at the room seed, so a circuit serving two bathrooms is reported
		// in each.
		Problem Finding(ProblemKind kind, Severity severity) => new(kind, severity, room.Id, room.Seed.ToVec2()) { CircuitName = circuit.Name, Room = room.Id, Circuit = circuit.Id };

		// A missing safety record also triggers the neutral notice below, since null is not true.
		if (circuit.Safety is null)
		{
			yield return Finding(ProblemKind.BathroomSafetyMissing, Severity.Notice);
		}
		if (circuit.Safety?.NeutralDisconnection != true)
		{
			yield return Finding(ProblemKind.BathroomNeutral, circuit.Safety?.NeutralDisconnection == false ? Severity.Error : Severity.Notice);
		}
		if (circuit.Safety?.Measure is ElectricalProtectiveMeasure.Selv or ElectricalProtectiveMeasure.Separation)
		{
			if (circuit.Safety.SpecialMeasureVerified != true || string.IsNullOrWhiteSpace(circuit.Safety.Evidence))
			{
				yield return Finding(ProblemKind.BathroomSpecialProtection, Severity.Warning);
			}
			// Separation must feed exactly one existing fixture that has one place.
			if (circuit.Safety.Measure == ElectricalProtectiveMeasure.Separation && !(circuit.Consumers.Count == 1 && plan.Fixtures.TryGetValue(circuit.Consumers.Single(), out var supplied) && supplied.Places == 1))
			{
				yield return Finding(ProblemKind.BathroomSeparationMultiple, Severity.Error);
			}
			if (circuit.Safety.Measure == ElectricalProtectiveMeasure.Selv && circuit.Voltage > SelvLimit(plan, circuit))
			{
				yield return Finding(ProblemKind.BathroomSelvVoltage, Severity.Error);
			}
		}
		// A fully confirmed special circuit skips the RCD, earth and compatibility checks.
		if (ConfirmedSpecial(plan, circuit))
		{
			yield break;
		}
		// Zero or negative counts as no RCD.
		if (circuit.RcdMilliamps <= 0 || circuit.RcdMilliamps > BathroomRules.BuiltIn.MaximumRcd)
		{
			yield return Finding(ProblemKind.BathroomRcd, Severity.Error);
		}
		if (circuit.Safety?.ProtectiveEarth != true)
		{
			yield return Finding(ProblemKind.BathroomEarth, circuit.Safety?.ProtectiveEarth == false ? Severity.Error : Severity.Notice);
		}
		if (circuit.Safety?.RcdCompatible != true)
		{
			yield return Finding(ProblemKind.BathroomRcdCompatibility, circuit.Safety?.RcdCompatible == false ? Severity.Error : Severity.Notice);
		}
	}

	/// <summary>Per-device baseline checks for one equipment position.</summary>
	public static IEnumerable<Problem> OfEquipment(PlanVariant plan, BathroomLayout layout, Fixture fixture, FixtureCatalog catalog)
	{
		// Takes the lowest zone the fixture touches, so ZonesOf {1, 2} gives 1. An empty set
		// becomes -1 and then null.
		var zone = layout.ZonesOf(fixture, catalog).DefaultIfEmpty(-1).Min() is var n && n >= 0 ? n : (int?)null;
		Problem Finding(ProblemKind kind, Severity severity) => new(kind, severity, fixture.Id, fixture.Position.ToVec2()) { BathroomZone = zone, Room = layout.Room.Id };

		var circuits = plan.Electrical.Circuits.Values.Where(circuit => circuit.Consumers.Contains(fixture.Id)).ToArray();
		if (circuits.Length != 1)
		{
			// No circuit or several circuits warn, and solitary below is then false.
			yield return Finding(ProblemKind.BathroomCircuitMissing, Severity.Warning);
		}
		var device = fixture.BathroomEquipment;
		// Without a device record, only the record and the socket or control checks apply.
		if (device is null)
		{
			yield return Finding(ProblemKind.BathroomEquipmentMissing, Severity.Notice);
			if (zone is 0 or 1 or 2 && Role(fixture, catalog) is BathroomEquipmentRole.Socket or BathroomEquipmentRole.Control)
			{
				yield return Finding(ProblemKind.BathroomDeviceNotVerified, Severity.Warning);
			}
			yield break;
		}
		var rules = BathroomRules.BuiltIn;
		var role = Role(fixture, catalog);
		// Collects unknown evidence: blank evidence, unknown basic protection, absent required IP
		// ratings and null checks.
		var missing = string.IsNullOrWhiteSpace(device.Evidence);
		if (device.BasicProtectionVerified != true)
		{
			if (device.BasicProtectionVerified == false)
			{
				yield return Finding(ProblemKind.BathroomBasicProtection, Severity.Error);
			}
			else
			{
				missing = true;
			}
		}
		// DirectSplashPossible must be explicitly false; null keeps the splash rating required.
		var razorEverywhereInZoneTwo = zone == 2 && role == BathroomEquipmentRole.RazorSupply && device.RazorStandardVerified == true && device.DirectSplashPossible == false;
		// Jet cleaning applies to the whole room, even to equipment outside the zones.
		if (zone is 0 or 1 or 2 || layout.Room.Bathroom?.JetCleaning == true)
		{
			var ratings = BathroomRules.WaterRatings(device.IngressProtection);
			var requiredWaterRatings = new List<int>();
			if (zone == 0)
			{
				requiredWaterRatings.Add(rules.ImmersionRating);
			}
			else if (zone is 1 or 2 && !razorEverywhereInZoneTwo)
			{
				requiredWaterRatings.Add(rules.SplashRating);
			}
			if (layout.Room.Bathroom?.JetCleaning == true)
			{
				requiredWaterRatings.Add(rules.JetRating);
			}
			// Unreadable or absent ratings count as missing evidence, not as a failure.
			if (requiredWaterRatings.Count > 0 && ratings is null)
			{
				missing = true;
			}
			else if (ratings is not null && requiredWaterRatings.Any(required => !rules.MeetsWaterRating(ratings, required)))
			{
				yield return Finding(ProblemKind.BathroomIngressProtection, Severity.Error);
			}
		}
		var solitary = circuits is [var circuit] && circuit.Safety?.Measure == ElectricalProtectiveMeasure.Selv && ConfirmedSpecial(plan, circuit);
		var permitted = true;
		var checks = new List<bool?>();
		if (zone == 0)
		{
			// Zone 0 admits only loads on a confirmed SELV circuit, and all five checks must be
			// true.
			permitted = role == BathroomEquipmentRole.Load && solitary;
			checks.AddRange([device.Fixed, device.PermanentConnection, device.ApprovedZone0, device.PowerSourceOutside01, Voltage(rules.ZoneZeroAc, rules.ZoneZeroDc)]);
		}
		else if (zone == 1)
		{
			// On a confirmed SELV circuit any role is allowed in zone 1; otherwise only loads and
			// junctions.
			if (solitary)
			{
				checks.AddRange([device.PowerSourceOutside01, Voltage(rules.ZoneOneAc, rules.ZoneOneDc)]);
			}
			else if (role is BathroomEquipmentRole.Load or BathroomEquipmentRole.Junction)
			{
				checks.AddRange([device.Fixed, device.PermanentConnection, device.ApprovedZone1]);
			}
			else
			{
				permitted = false;
			}
		}
		else if (zone == 2)
		{
			// Sockets need a confirmed SELV circuit. Positions outside zones 0 to 2 stay permitted
			// with no checks.
			if (role == BathroomEquipmentRole.Socket)
			{
				permitted = solitary;
				checks.AddRange([device.PowerSourceOutside01, Voltage(rules.SelvAc, rules.SelvDc)]);
			}
			else if (role == BathroomEquipmentRole.RazorSupply)
			{
				checks.Add(device.RazorStandardVerified);
			}
			else
			{
				checks.AddRange([device.Fixed, device.PermanentConnection]);
			}
		}
		// One error is raised however many checks fail.
		if (!permitted || checks.Contains(false))
		{
			yield return Finding(ProblemKind.BathroomDeviceNotVerified, Severity.Error);
		}
		// Null checks add a notice, which can accompany the error above.
		missing |= checks.Contains(null);
		if (missing)
		{
			yield return Finding(ProblemKind.BathroomEquipmentMissing, Severity.Notice);
		}
		// A supply voltage of 0 is treated as unknown and yields null, which counts as missing
		// rather than failed. Otherwise the DirectCurrent flag selects the DC or AC limit.
		bool? Voltage(decimal ac, decimal dc) => device.SupplyVoltage == 0 ? null : device.SupplyVoltage <= (device.DirectCurrent ? dc : ac);
	}
}
