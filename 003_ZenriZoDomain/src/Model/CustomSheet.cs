/*
 * Custom sheets are named plan views held on a project, and these extension methods return a
 * changed copy of the Project instead of editing it. Removing a sheet also strips each note whose
 * Sheet is that sheet from every variant of every floor.
 */
using System.Collections.Immutable;

namespace ZenriZo.Domain.Model;

public sealed record CustomSheet(CustomSheetId Id, string Name, PlanView View);

public static class CustomSheets
{
    public static Project RemoveSheet(this Project project, CustomSheetId sheet) =>
        project with
        {
            CustomSheets = project.CustomSheets.RemoveAll(item => item.Id == sheet),
            Floors = ImmutableList.Create([.. project.Floors.Select(floor =>
                floor with
                {
                    Variants = ImmutableList.Create([.. floor.Variants.Select(variant =>
                        variant with
                        {
                            Notes = variant.Notes.RemoveRange(variant.Notes.Values
                                .Where(note => note.Sheet == sheet)
                                .Select(note => note.Id))
                        })])
                })])
        };

    /// <summary>
    /// An unknown id leaves all sheets as they were, and the list keeps its order.
    /// </summary>
    public static Project RenameSheet(this Project project, CustomSheetId sheet, string name) =>
        project with
        {
            CustomSheets = ImmutableList.Create([.. project.CustomSheets.Select(item =>
                item.Id == sheet ? item with { Name = name } : item)])
        };
}
