namespace ZenriZo.Domain.Model;

/// <summary>
/// One thing the schedule register records and nothing prices, reported beside the takeoff so the
/// register is <b>readable rather than silently absent</b>.
/// </summary>
/// <param name="Kind">Which of the two things this is.</param>
/// <param name="Element">The Revit element it names, so the number traces.</param>
/// <param name="Name">The name its mark or its key gave it.</param>
/// <param name="RequiredDate">
/// Set for <see cref="ScheduleIssueKind.LinkedCheck"/> only: <b>when</b> it is required, because
/// the same check falling due in a quieter period costs nothing and falling due in fit-out time
/// stops the works — which is why it is counted and this record carries the date.
/// </param>
public sealed record ScheduleIssue(
    ScheduleIssueKind Kind,
    Guid Element,
    string Name,
    DateOnly? RequiredDate = null);
