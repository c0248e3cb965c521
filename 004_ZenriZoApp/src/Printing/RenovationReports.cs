/*
 * Builds a printable three-column table report from one album part of a project's renovation
 * control data. Table switches on the part to fill rows from the matching collection: budget,
 * expenses, payments, offers, tasks, acceptance checks, journal, floor variants or revisions. It
 * then appends the schedule issues that belong to that part as heading rows and wraps everything
 * in a Report titled with the part's name. Date, Format and Location turn dates, format strings
 * and journal anchors into culture-aware text, and when prices are turned off every amount passed
 * through Price prints as a dash.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenriZo.App.Resources;
using ZenriZo.App.ViewModels;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Export;

namespace ZenriZo.App.Printing;

/// <summary>Table reports for renovation-control scopes.</summary>
public static class RenovationReports
{
    /// <summary>Builds the report.</summary>
    public static Report Table(Project project, AlbumPart part, bool withPrices)
    {
        var control = project.Control;
        var rows = new List<ReportRow>();
        // Resolves a linked task id to its name. A null id, or an id that matches no task, falls
        // back to the unlinked label; if ids repeat, the first match wins.
        string TaskName(System.Guid? id) =>
            control.Tasks.FirstOrDefault(item => item.Id == id)?.Name ?? Strings.ControlUnlinked;
        // Returns object so the format string receives the decimal itself and formats it in the
        // current culture. When prices are off it receives a dash instead; quantities, days and
        // counts are never hidden.
        object Price(decimal amount) => withPrices ? amount : "—";

        switch (part)
        {
            case AlbumPart.BudgetSchedule:
                // The balance is Planned minus Spent, so 10000 planned and 12500 spent prints
                // -2500. The last argument counts budget lines that have a positive quantity but a
                // zero unit price, and it is shown even without prices.
                rows.Add(ReportRow.Heading(Format(
                    Strings.ControlSummary,
                    Price(control.Planned), Price(control.Spent), Price(control.Planned - control.Spent),
                    Price(control.Payments.Sum(item => item.Amount)),
                    control.Budget.Count(item => item.Quantity > 0 && item.UnitPrice == 0))));
                // Each line's spent amount comes from control.SpentOn for that line's id. The
                // notes cell stacks category, supplier, link, required-by date and linked task on
                // separate lines.
                rows.AddRange(control.Budget.Select(item =>
                    new ReportRow([item.Name, Format(
                        Strings.ControlBudgetRow, item.Stage, item.Quantity, item.Unit,
                        Price(item.PlannedCost), Price(control.SpentOn(item.Id)),
                        item.Ordered, item.Received),
                        string.Join(System.Environment.NewLine,
                        [ViewModels.RenovationControlViewModel.CategoryName(item.Category),
                            item.Supplier, item.Link, Date(item.RequiredBy), TaskName(item.Task)])])));
                break;
            case AlbumPart.ExpenseSchedule:
                // Expenses are listed by date. Budget and payment links fall back to the unlinked
                // label when no item has that id, and the photo count is 1 only when a receipt is
                // attached.
                rows.AddRange(control.Expenses.OrderBy(item => item.Date).Select(item =>
                    new ReportRow([item.Name, $"{Date(item.Date)} · " +
                        $"{ViewModels.RenovationControlViewModel.CategoryName(item.Category)} · {Price(item.Amount)}",
                        string.Join(System.Environment.NewLine,
                        [item.Payee, item.Note, control.Budget.FirstOrDefault(budget => budget.Id == item.Budget)?.Name
                            ?? Strings.ControlUnlinked,
                            control.Payments.FirstOrDefault(payment => payment.Id == item.Payment)?.Name
                            ?? Strings.ControlUnlinked,
                            Format(Strings.ControlPhotoCount, item.Receipt is null ? 0 : 1)])])));
                break;
            case AlbumPart.PaymentSchedule:
                // Payments are listed by due date, and the paid column comes from control.Paid for
                // that payment's id.
                rows.AddRange(control.Payments.OrderBy(item => item.Due).Select(item =>
                    new ReportRow([item.Name, Format(
                        Strings.ControlPaymentRow, Date(item.Due), Price(item.Amount),
                        Price(control.Paid(item.Id)), item.Payee), TaskName(item.Task)])));
                break;
            case AlbumPart.ContractorOffers:
                rows.Add(ReportRow.Heading(Strings.ControlOfferScope));
                // Offers are grouped by scope. Within a scope, labour-only quotes sort before
                // those that include materials because false orders before true, and then the
                // cheapest comes first.
                rows.AddRange(control.Offers.OrderBy(item => item.Scope)
                    .ThenBy(item => item.IncludesMaterials)
                    .ThenBy(item => item.Amount)
                    .Select(item => new ReportRow([item.Contractor,
                        Format(Strings.ControlOfferRow, item.Scope, Price(item.Amount), item.Days,
                            item.IncludesMaterials
                                ? Strings.ControlMaterialsIncluded : Strings.ControlLabourOnly), item.Notes])));
                break;
            case AlbumPart.WorkSchedule:
                rows.Add(ReportRow.Heading(Strings.ControlScheduleScope));
                // Tasks are listed by planned start. Dependencies are turned into names through
                // TaskName and joined with commas, so a task with no dependencies gets an empty
                // segment.
                rows.AddRange(control.Tasks.OrderBy(item => item.Start).Select(item =>
                    new ReportRow([item.Name, Format(Strings.ControlTaskReport,
                        Date(item.Start), Date(item.Finish), item.Days, item.PauseDays,
                        Date(item.ActualStart), Date(item.ActualFinish)),
                        string.Join(System.Environment.NewLine,
                        [item.Assignee, item.Source, string.Join(", ", item.Dependencies.Select(id => TaskName(id)))])])));
                break;
            case AlbumPart.AcceptanceSchedule:
                rows.Add(ReportRow.Heading(Strings.ControlAcceptanceScope));
                // Acceptance checks keep their stored order, and a missing minimum, maximum or
                // measurement prints as a dash. A null MeetsTolerance means not measured;
                // otherwise it selects within or outside tolerance.
                rows.AddRange(control.Acceptance.Select(item =>
                    new ReportRow([item.Name, Format(Strings.ControlToleranceReport,
                        item.Minimum?.ToString(CultureInfo.CurrentCulture) ?? "—",
                        item.Maximum?.ToString(CultureInfo.CurrentCulture) ?? "—",
                        item.Measured?.ToString(CultureInfo.CurrentCulture) ?? "—",
                        item.Unit,
                        item.MeetsTolerance is null
                            ? Strings.ControlNotMeasured
                            : item.MeetsTolerance.Value
                                ? Strings.ControlWithinTolerance : Strings.ControlOutsideTolerance,
                        item.Accepted ? Strings.ControlSigned : Strings.ControlUnsigned),
                        string.Join(System.Environment.NewLine, [TaskName(item.Task), item.Source, item.Note])])));
                break;
            case AlbumPart.RenovationJournal:
                // Journal entries are listed by date. The photo figure is the length of the Photos
                // array, and the anchor text comes from Location.
                rows.AddRange(control.Journal.OrderBy(item => item.Date).Select(item =>
                    new ReportRow([item.Name, Format(Strings.ControlJournalRow,
                        Date(item.Date), item.Worker, item.Photos.Length,
                        Location(project, item)), string.Join(System.Environment.NewLine,
                        [TaskName(item.Task), item.Note])])));
                break;
            case AlbumPart.VariantComparison:
                rows.Add(ReportRow.Heading(Strings.ControlComparisonScope));
                // Each floor gets its own heading followed by that floor's VariantComparison rows,
                // so a floor with no rows still shows its heading. The notes cell is left empty.
                foreach (var floor in project.Floors)
                {
                    rows.Add(ReportRow.Heading(floor.Name));
                    rows.AddRange(VariantComparison.Of(project, floor.Id).Select(item =>
                        new ReportRow([item.Name, Format(Strings.ControlComparisonReport,
                            item.Area, item.Fixtures, Price(item.Cost), item.Problems), ""])));
                }

                break;
            case AlbumPart.ProjectVersions:
                rows.Add(ReportRow.Heading(Strings.ControlVersionScope));
                // Revisions are listed by creation time, converted to local time and printed with
                // a fixed year-month-day hour:minute pattern.
                rows.AddRange(project.Revisions.OrderBy(item => item.CreatedAt).Select(item =>
                    new ReportRow([item.Name, item.CreatedAt.ToLocalTime()
                        .ToString("yyyy-MM-dd HH:mm", CultureInfo.CurrentCulture), ""])));
                break;
        }

        // Issues are computed over the whole control and then filtered by part. Offers, journal,
        // comparison and versions fall to the default and get none. Matching issues are appended
        // after the data rows as heading rows.
        rows.AddRange(Scheduling.Issues(control).Where(issue => part switch
        {
            AlbumPart.BudgetSchedule => issue.Kind is ScheduleIssueKind.ExpenseOverBudget
                or ScheduleIssueKind.MaterialShortage,
            AlbumPart.ExpenseSchedule => issue.Kind is ScheduleIssueKind.ExpenseOverBudget
                or ScheduleIssueKind.PaymentOverpaid,
            AlbumPart.PaymentSchedule => issue.Kind is ScheduleIssueKind.PaymentOverpaid,
            AlbumPart.WorkSchedule => issue.Kind is ScheduleIssueKind.DependencyOrder
                or ScheduleIssueKind.ActualDependencyOrder or ScheduleIssueKind.CompletionUnconfirmed
                or ScheduleIssueKind.PauseSourceMissing,
            AlbumPart.AcceptanceSchedule => issue.Kind is ScheduleIssueKind.AcceptanceOutOfTolerance
                or ScheduleIssueKind.AcceptanceInputMissing,
            _ => false,
        }).Select(issue =>
            ReportRow.Heading(RenovationControlViewModel.DescribeIssue(issue))));

        // The column weights 1.1, 2.2 and 1.8 set relative widths, and every non-heading row above
        // supplies exactly three cells to match them.
        return new Report(AlbumContent.NameOf(part),
        [
            new ReportColumn(Strings.ControlTableName, 1.1f),
            new ReportColumn(Strings.ControlTableDetails, 2.2f),
            new ReportColumn(Strings.ControlNotes, 1.8f),
        ], rows);
    }

    /// <summary>
    /// A null date prints as a dash, the same placeholder used for hidden prices and missing
    /// measurements.
    /// </summary>
    private static string Date(System.DateOnly? date) => date is null
        ? "—" : ViewModels.RenovationControlViewModel.FormatDate(date.Value);

    /// <summary>
    /// Uses the current culture so that numbers, decimals and prices in every report follow the
    /// user's locale.
    /// </summary>
    internal static string Format(string format, params object[] args) =>
        string.Format(CultureInfo.CurrentCulture, format, args);

    /// <summary>Human-readable journal anchor.</summary>
    public static string Location(Project project, RenovationJournal entry)
    {
        // Floor and variant are looked up by id, and either one may be missing. Without a point
        // the whole anchor is the unlinked label, even if floor and variant resolve. With a point,
        // a missing floor or variant shows the unlinked label in its place, and coordinates print
        // to at most two decimals, so 3.456 becomes 3.46 and 2 stays 2.
        var floor = project.Floors.FirstOrDefault(item => item.Id == entry.Floor);
        var variant = floor?.Variants.FirstOrDefault(item => item.Id == entry.Variant);
        return entry.Point is { } point
            ? $"{floor?.Name ?? Strings.ControlUnlinked} · {variant?.Name ?? Strings.ControlUnlinked} · " +
              $"{point.X:0.##};{point.Y:0.##}"
            : Strings.ControlUnlinked;
    }
}
