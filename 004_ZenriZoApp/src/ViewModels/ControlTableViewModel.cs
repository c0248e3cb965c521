/*
 * Immutable display-row records: generic control entries, Gantt bars placed by a Thickness offset
 * with work and pause widths, and variant summaries.
 */
using Avalonia;

namespace ZenriZo.App.ViewModels;

public sealed record ControlRow(Guid Id, string Name, string Detail, object? Value);

public sealed record GanttRow(string Name, string Dates, Thickness Offset, double WorkWidth, double PauseWidth, bool Complete);

public sealed record VariantComparisonRow(string Name, decimal Area, int Fixtures, decimal Cost, int Problems);
