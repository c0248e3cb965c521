/*
 * Builds five of the album's printable tables as Report objects. Two of them, rough-work
 * quantities and per-wall finish areas, are computed from each floor's detected rooms; the other
 * three, wallpaper cuts, covering purchases and covering cut plans, are read from an Estimate. The
 * two project tables walk the same path: a heading row per floor, then each region detected from
 * the active walls in the to-be view is matched to its room record, and regions without a record
 * are skipped. Each method returns its rows with a fixed column list, and the cell order of every
 * row must match that list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>
/// The Album's tables – mapping from the project and its estimate
/// to <see cref="Report"/>s.
/// </summary>
public static partial class AlbumContent
{
	/// <summary>
	/// Lists every rough-work quantity of every recorded room, floor by floor, with its zone,
	/// surface, area, volume, layer thickness range and an explanation of how the quantity was
	/// obtained.
	/// </summary>
	private static Report RoughTable(Project project)
	{
		Catalog catalog = CatalogFile.Of(project);
		List<ReportRow> rows = [];
		foreach (Floor floor in project.Floors)
		{
			rows.Add(ReportRow.Heading(floor.Name));
			foreach (DetectedRoom region in RoomDetection.Detect(floor.Active.Walls, PlanView.ToBe))
			{
				Room? room = RoomDetection.RecordOf(region, floor.Active.Rooms.Values);
				if (room is null) continue;
				RoughLayout layout = RoughLayout.Of(floor.Active, room, region,
					floor.CeilingHeight, catalog);
				// Quantities with zero area are dropped, so no row is printed for an empty zone.
				foreach (RoughQuantity quantity in layout.Quantities.Where(quantity => quantity.Area > 0))
				{
					WorkZone? zone = room.Rough.Zones.FirstOrDefault(zone => zone.Id == quantity.Zone);
					// The prefix is the zone's 1-based position in the room's zone list, so the
					// third zone gives "3. "; a quantity whose zone id matches no zone gets no
					// prefix.
					string number = zone is null
						? ""
						: string.Concat(
							(room.Rough.Zones.IndexOf(zone) + 1).ToString(CultureInfo.CurrentCulture),
							". ");
					// The first matching case decides the basis. Insufficient height wins. Screed
					// levelled to a level without an explicit zone thickness reports how the floor
					// levels were found (plane, averaged samples or assumed), and the sample count
					// is passed to the format string. The remaining cases cover levelling compound
					// with an assumed basis and quantities based on a wall survey; anything else
					// leaves the basis empty.
					string basis;
					if (quantity.InsufficientHeight)
						basis = Strings.RoughInsufficient;
					else if (quantity.Kind == WorkZoneKind.Screed
						&& room.Rough.ScreedToLevel
						&& zone?.Thickness is null)
						basis = string.Format(CultureInfo.CurrentCulture,
							layout.FloorLevels.IsPlane
								? Strings.RoughPlane
								: layout.FloorLevels.Samples > 0
									? Strings.RoughAverage
									: Strings.RoughAssumed,
							layout.FloorLevels.Samples);
					else if (quantity.Kind == WorkZoneKind.LevelingCompound
						&& quantity.Basis == RoughBasis.Assumed)
						basis = Strings.RoughNoWallSurvey;
					else if (quantity.Basis == RoughBasis.WallSurvey)
						basis = Strings.RoughFromWallSurvey;
					else
						basis = "";
					// Shows minimum / average / maximum thickness. The average is volume divided
					// by area times 1000, turning metres into millimetres: 0.6 m³ over 20 m² gives
					// 0.03 m, printed as 30.
					string layers = quantity.CubicMetres > 0
						? string.Create(
							CultureInfo.CurrentCulture,
							$"{quantity.MinimumThickness:0.#} / "
							+ $"{quantity.CubicMetres / quantity.Area * 1000m:0.#} / "
							+ $"{quantity.MaximumThickness:0.#}")
						: "";
					// When the room asks for product checks, the catalog work with the same code
					// supplies layer limits. A warning is appended on a new line of the basis if
					// the minimum is below the limit, the maximum is above it, or the under-tile
					// thickness is below its limit; that last test applies only when both
					// under-tile values are present.
					if (room.Rough.CheckProductLimits)
					{
						ZenriZo.Domain.Estimating.LayerLimits? limits = catalog.Works
							.FirstOrDefault(work => work.Code == quantity.Code)?.LayerLimits;
						if (limits is not null
							&& (quantity.MinimumThickness < limits.Minimum
								|| quantity.MaximumThickness > limits.Maximum
								|| quantity.UnderTileMinimum is decimal u
								&& limits.UnderTileMinimum is decimal minimum
								&& u < minimum))
							basis += Environment.NewLine + string.Format(
								CultureInfo.CurrentCulture,
								Strings.RoughProductWarning,
								limits.Product,
								limits.Minimum,
								limits.Maximum,
								limits.UnderTileMinimum?.ToString(CultureInfo.CurrentCulture) ?? "—",
								quantity.MinimumThickness,
								quantity.MaximumThickness,
								limits.Source);
					}
					// The zone label falls back from the zone name to the catalog work name, then
					// to the raw work code.
					rows.Add(new ReportRow([
						RoomPropertiesViewModel.DisplayName(room),
						number + (zone?.Name
							?? catalog.Works.FirstOrDefault(
								work => work.Code == quantity.Code)?.Name
							?? quantity.Code),
						quantity.Surface == FinishSurface.Floor
							? Strings.RoomFinishFloor
							: quantity.Surface == FinishSurface.Walls
								? Strings.RoomFinishWalls
								: Strings.RoomFinishCeiling,
						quantity.Area,
						quantity.CubicMetres,
						layers, basis
					]));
				}
			}
		}
		// Column widths are relative weights; the two numeric columns are marked as numbers for
		// alignment.
		return new Report(
			Strings.AlbumRoughSchedule,
			[
				new ReportColumn(Strings.AlbumRoom, 1.3f),
				new ReportColumn(Strings.RoughZone, 2.2f),
				new ReportColumn(Strings.RoomFinishes, 0.8f),
				new ReportColumn(Strings.AlbumAreaColumn, 0.8f, CellKind.Number),
				new ReportColumn(Strings.RoughVolume, 0.8f, CellKind.Number),
				new ReportColumn(Strings.RoughLayerRange, 1.8f),
				new ReportColumn(Strings.RoughBasisLabel, 2.2f)
			],
			rows);
	}

	/// <summary>
	/// Emits one row per finish per wall of each recorded room. Regions of the same finish on a
	/// wall are grouped and their square metres summed, so two patches of one finish print as a
	/// single row.
	/// </summary>
	private static Report WallAreasTable(Project project)
	{
		Catalog catalog = CatalogFile.Of(project);
		List<ReportRow> rows = [];
		foreach (Floor floor in project.Floors)
		{
			rows.Add(ReportRow.Heading(floor.Name));
			foreach (DetectedRoom region in RoomDetection.Detect(floor.Active.Walls, PlanView.ToBe))
			{
				Room? room = RoomDetection.RecordOf(region, floor.Active.Rooms.Values);
				if (room is null) continue;
				IReadOnlyList<WallElevation> walls =
					WallFinishLayout.OfRoom(floor.Active, room, region, floor.CeilingHeight,
						catalog);
				// The loop index is kept because the wall number printed is its 1-based position
				// in the elevation list.
				for (int index = 0; index < walls.Count; index++)
				{
					// A finish key that the catalog cannot resolve prints the "not chosen" label
					// instead of a name.
					rows.AddRange(walls[index].Finishes
						.GroupBy(region => region.Finish)
						.Select(group => new ReportRow([
							RoomPropertiesViewModel.DisplayName(room),
							index + 1m,
							catalog.Finish(group.Key)?.Name ?? Strings.FinishNotChosen,
							group.Sum(region => region.SquareMetres)
						])));
				}
			}
		}
		return new Report(
			Strings.AlbumWallAreas,
			[
				new ReportColumn(Strings.AlbumRoom, 1.5f),
				new ReportColumn(Strings.AlbumWallNumber, 0.8f, CellKind.Number),
				new ReportColumn(Strings.AlbumFinish, 2f),
				new ReportColumn(Strings.AlbumAreaColumn, 1f, CellKind.Number)
			],
			rows);
	}

	/// <summary>
	/// For each wallpaper purchase, prints the cut bars with consecutive strip-number ranges, a
	/// total bar-count row, then one row per strip with its bottom, top and cut length.
	/// </summary>
	private static Report WallpaperTable(Estimate estimate)
	{
		List<ReportRow> rows = [];
		foreach (WallpaperPurchase purchase in estimate.Wallpaper)
		{
			rows.Add(ReportRow.Heading(RoomPropertiesViewModel.DisplayName(purchase.Room)));
			int number = 1;
			foreach (CutBar bar in purchase.Layout.Cut.Bars)
			{
				// The range spans the bar's repetitions: a first bar repeated 3 times reads "1–3:
				// ", and the next bar starts at 4.
				string pieces = string.Create(
					CultureInfo.CurrentCulture,
					$"{number}–{number + bar.Repetitions - 1}: ")
					+ string.Join(" + ", bar.Pieces.Select(
						piece => piece.Millimetres.ToString("0.##", CultureInfo.CurrentCulture)));
				rows.Add(new ReportRow([
					pieces, (decimal)bar.Repetitions, null, null, null,
					bar.OffcutMillimetres,
					purchase.Layout.NeedsVerticalJoins ? Strings.WallpaperNeedsJoin : null
				]));
				number += bar.Repetitions;
			}
			rows.Add(new ReportRow([
				Strings.AlbumTotal, (decimal)purchase.Layout.Cut.BarCount,
				null, null, null, null, null
			], ReportRowKind.Total));
			// Strip labels are wall number and 1-based column, such as "2.1". A strip longer than
			// the bar length is marked as needing a join.
			rows.AddRange(purchase.Layout.Strips.Select(strip => new ReportRow([
				$"{strip.WallNumber}.{strip.Column + 1}",
				null,
				strip.Bottom,
				strip.Top,
				strip.CutLength,
				null,
				strip.CutLength > purchase.Layout.Cut.BarMillimetres
					? Strings.WallpaperNeedsJoin
					: null
			])));
		}
		return new Report(
			Strings.AlbumWallpaperCuts,
			[
				new ReportColumn(Strings.AlbumWallpaperStrip, 2.7f),
				new ReportColumn(Strings.AlbumCount, 0.7f, CellKind.Number),
				new ReportColumn(Strings.WallBottom, 0.9f, CellKind.Number),
				new ReportColumn(Strings.WallTop, 0.9f, CellKind.Number),
				new ReportColumn(Strings.AlbumWallpaperCutLength, 1.1f, CellKind.Number),
				new ReportColumn(Strings.AlbumOffcut, 0.9f, CellKind.Number),
				new ReportColumn(Strings.AlbumMark, 1.5f)
			],
			rows);
	}

	/// <summary>
	/// One row per covering purchase. Floors show the zone name or the generic floor label; walls
	/// show the wall number. The purchased square metres of all purchases are then totalled.
	/// </summary>
	private static Report CoveringTable(Estimate estimate)
	{
		List<ReportRow> rows = estimate.Coverings
			.Select(purchase => new ReportRow([
				RoomPropertiesViewModel.DisplayName(purchase.Room),
				purchase.Surface == FinishSurface.Floor
					? purchase.ZoneName ?? Strings.RoomFinishFloor
					: $"{Strings.AlbumWallNumber} {purchase.WallNumber}",
				purchase.Layout.Settings.Length.Millimetres.ToString("0.##", CultureInfo.CurrentCulture)
					+ " × " + purchase.Layout.Settings.Width.Millimetres.ToString("0.##", CultureInfo.CurrentCulture),
				(decimal)purchase.Layout.Pieces.Length,
				(decimal)purchase.Layout.PurchasedPieces,
				purchase.Layout.PurchaseSquareMetres,
				(decimal)purchase.Layout.NarrowCuts
			]))
			.ToList();
		rows.Add(new ReportRow([
			Strings.AlbumTotal, null, null, null, null,
			estimate.Coverings.Sum(purchase => purchase.Layout.PurchaseSquareMetres),
			null
		], ReportRowKind.Total));
		// The reserve note is inserted at index 0 after the total is added, so it prints as the
		// first row.
		rows.Insert(0, ReportRow.Heading(Strings.TilingReserveNote));
		return new Report(
			Strings.AlbumCoverings,
			[
				new ReportColumn(Strings.AlbumRoom, 1.5f),
				new ReportColumn(Strings.AlbumFinish, 1f),
				new ReportColumn(Strings.AlbumSize, 1.5f),
				new ReportColumn(Strings.TilingPiecesOnPlan, 1f, CellKind.Number),
				new ReportColumn(Strings.TilingStockCount, 1f, CellKind.Number),
				new ReportColumn(Strings.AlbumAreaColumn, 1f, CellKind.Number),
				new ReportColumn(Strings.TilingNarrowCuts, 1f, CellKind.Number)
			],
			rows);
	}

	/// <summary>
	/// For each covering purchase, prints a heading, the bars of its cut plan, and a row counting
	/// pieces that must be bought whole. A purchase without a cut plan contributes no bar rows.
	/// </summary>
	private static Report CoveringCutsTable(Estimate estimate)
	{
		List<ReportRow> rows = [];
		foreach (CoveringPurchase purchase in estimate.Coverings)
		{
			string area = purchase.Surface == FinishSurface.Floor
				? purchase.ZoneName ?? Strings.RoomFinishFloor
				: $"{Strings.AlbumWallNumber} {purchase.WallNumber}";
			rows.Add(ReportRow.Heading(RoomPropertiesViewModel.DisplayName(purchase.Room) + " · " + area));
			foreach (CutBar bar in purchase.Layout.Cut?.Bars ?? System.Collections.Immutable.ImmutableArray<CutBar>.Empty)
			{
				rows.Add(new ReportRow([
					string.Join(" + ", bar.Pieces.Select(
						piece => piece.Millimetres.ToString("0.##", CultureInfo.CurrentCulture))),
					(decimal)bar.Repetitions,
					bar.OffcutMillimetres,
					null
				]));
			}
			// Without a cut plan, every piece counts as separate; with one, only the non-reusable
			// pieces do. The row is omitted when the count is zero.
			int separatePieces = purchase.Layout.Pieces.Count(
				piece => !piece.Reusable || purchase.Layout.Cut is null);
			if (separatePieces > 0)
				rows.Add(new ReportRow([
					string.Format(CultureInfo.CurrentCulture, Strings.TilingSeparatePieces,
						purchase.Layout.Settings.Length.Millimetres,
						purchase.Layout.Settings.Width.Millimetres),
					(decimal)separatePieces, null, null
				]));
		}
		return new Report(
			Strings.AlbumCoveringCuts,
			[
				new ReportColumn(Strings.AlbumPieces, 3f),
				new ReportColumn(Strings.AlbumCount, 0.6f, CellKind.Number),
				new ReportColumn(Strings.AlbumOffcut, 0.8f, CellKind.Number),
				new ReportColumn(Strings.AlbumMark, 1f)
			],
			rows);
	}
}
