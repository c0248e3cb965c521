/*
 * Lists the wall elevations of the rooms found on the current floor and builds a printable page
 * for one of them. Refresh detects room outlines from the planned walls, pairs each outline with a
 * stored room record, lays out its wall finishes and numbers each room's walls from 1. It then
 * rebuilds the option list, picks a selection and builds the page for it. While Refresh runs, the
 * refreshing flag stops selection changes from raising ViewChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Printing;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using System.Collections.Generic;
using System.Linq;
namespace ZenriZo.App.ViewModels;
/// <summary>
/// One wall face that can be picked; record equality on all five values lets Refresh tell whether
/// the list really changed.
/// </summary>
public sealed record ElevationOption(
	RoomId Room,
	WallId Wall,
	WallSide Side,
	int Number,
	string Label)
{
	public override string ToString() => Label;
}
public sealed partial class ElevationViewModel : ObservableObject
{
	private EditorContext Context;
	private bool refreshing;
	public ElevationViewModel(EditorContext context)
	{
		Context = context;
		Walls = System.Array.Empty<ElevationOption>();
	}
	public event System.EventHandler ViewChanged;
	public IReadOnlyList<ElevationOption> Walls { get; private set; }
	public WallElevationPage Page { get; private set; }
	[ObservableProperty] public partial bool IsActive { get; set; }
	[ObservableProperty] public partial ElevationOption Selected { get; set; }
	public void Refresh()
	{
		var current = Context.Document;
		var project = current.Project;
		var floor = project.Floor(current.Floor);
		var catalog = CatalogFile.Of(project);
		// Outlines with no matching room record add nothing, and Number counts within each room,
		// so a room with three elevations yields 1, 2 and 3.
		var elevations = RoomDetection.Detect(current.Walls, PlanView.ToBe)
			.SelectMany(outline => RoomDetection.RecordOf(outline, current.Plan.Rooms.Values) is { } room
				? WallFinishLayout.OfRoom(current.Plan, room, outline, floor.CeilingHeight, catalog)
					.Select((elevation, index) => (Room: room, Outline: outline, Elevation: elevation, Number: index + 1))
				: System.Array.Empty<(Room, DetectedRoom, WallElevation, int)>())
			.ToArray();
		var chosenRoom = Context.SelectedTags<RoomId>().FirstOrDefault();
		var previous = Selected;
		refreshing = true;
		var walls = new List<ElevationOption>();
		walls.AddRange(elevations
			.Select(entry => new ElevationOption(
				entry.Room.Id,
				entry.Elevation.Wall.Id,
				entry.Elevation.Face.Side,
				entry.Number,
				$"{RoomPropertiesViewModel.DisplayName(entry.Room)} · {Strings.AlbumWallNumber} {entry.Number}")));
		// An unchanged list is kept, so a list showing it is not reset while a wall is picked from it.
		if (!walls.SequenceEqual(Walls))
			Walls = [.. walls];
		// Picks, in order: the previous wall if it lies in the room selected in the editor, that
		// room's first wall, the previous wall in any room, then the first wall; null when the
		// list is empty.
		Selected = Walls.FirstOrDefault(option =>
				option.Room == chosenRoom &&
				option.Wall == previous?.Wall &&
				option.Side == previous.Side)
			?? Walls.FirstOrDefault(option => option.Room == chosenRoom)
			?? Walls.FirstOrDefault(option =>
				option.Room == previous?.Room &&
				option.Wall == previous.Wall &&
				option.Side == previous.Side)
			?? Walls.FirstOrDefault();
		var page = elevations.FirstOrDefault(entry =>
			entry.Room.Id == Selected?.Room &&
			entry.Elevation.Wall.Id == Selected.Wall &&
			entry.Elevation.Face.Side == Selected.Side);
		// A search with no match yields a default tuple whose Room is null, which means no page.
		Page = page.Room is null
			? null
			: new WallElevationPage(project, floor, page.Room, page.Outline, page.Elevation, page.Number);
		refreshing = false;
		OnPropertyChanged(nameof(Walls));
		OnPropertyChanged(nameof(Page));
	}
	partial void OnIsActiveChanged(bool value)
	{
		ViewChanged?.Invoke(this, System.EventArgs.Empty);
	}
	partial void OnSelectedChanged(ElevationOption value)
	{
		if (!refreshing)
		{
			ViewChanged?.Invoke(this, System.EventArgs.Empty);
		}
	}
}
