/*
 * Scheduling checks that task dependencies form a valid graph, moves task starts so they come
 * after their dependencies, and reports issues across tasks, acceptance checks, budget items and
 * payments. HasAcyclicDependencies removes tasks round by round once all their dependencies are
 * placed. Align runs that check first because its own loop has the same shape and would never end
 * on a cycle. Issues is lazy: it totals expenses per budget item and per payment up front, then
 * yields task, acceptance, budget and payment issues in that order.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace ZenriZo.Domain.Model;

/// <summary>Canonical schedule operations and diagnostics shared by UI, reports, and tests.</summary>
public static class Scheduling
{
    /// <summary>Returns whether every dependency exists and the graph is acyclic.</summary>
    public static bool HasAcyclicDependencies(ImmutableArray<RenovationTask> tasks)
    {
        // Rejects default arrays, null tasks, default dependency lists and repeated ids; a
        // repeated id would make Align's dictionary Add throw.
        if (tasks.IsDefault || tasks.Any(task => task is null || task.Dependencies.IsDefault)
            || tasks.Select(task => task.Id).Distinct().Count() != tasks.Length)
        {
            return false;
        }

        var ids = tasks.Select(task => task.Id).ToHashSet();
        // A dependency on an id outside the array could never become ready, so it is rejected here
        // before the loop.
        if (tasks.Any(task => task.Dependencies.Any(id => !ids.Contains(id))))
        {
            return false;
        }

        var remaining = tasks.ToList();
        var ready = new HashSet<Guid>();
        while (remaining.Count > 0)
        {
            // Each round takes every task whose dependencies are all ready, starting with tasks
            // that have none. For example, with A, then B depending on A, then C depending on B,
            // the rounds take A, B and C. A round that takes nothing means the rest form a cycle,
            // and that includes a task that depends on itself.
            var scheduled = remaining.Where(task => task.Dependencies.All(ready.Contains)).ToArray();
            if (scheduled.Length == 0)
            {
                return false;
            }

            foreach (var task in scheduled)
            {
                ready.Add(task.Id);
                remaining.Remove(task);
            }
        }
        return true;
    }

    /// <summary>Moves each task to the earliest dependency-safe start date.</summary>
    public static ImmutableArray<RenovationTask> Align(ImmutableArray<RenovationTask> tasks)
    {
        if (!HasAcyclicDependencies(tasks))
        {
            throw new ArgumentException("Task dependencies must form an acyclic graph.", nameof(tasks));
        }

        var result = new Dictionary<Guid, RenovationTask>();
        var remaining = tasks.ToList();
        while (remaining.Count > 0)
        {
            foreach (var task in remaining.Where(task => task.Dependencies.All(result.ContainsKey)).ToArray())
            {
                // The start becomes the latest of the task's own start and each aligned
                // dependency's Ready value, so it never moves earlier. For example, an own start
                // of day 3 with dependencies ready on days 5 and 8 gives day 8.
                var start = task.Dependencies.Select(id => result[id].Ready).Append(task.Start).Max();
                var aligned = task with { Start = start };
                if (!aligned.IsValid)
                {
                    throw new ArgumentOutOfRangeException(nameof(tasks), "Aligned schedule exceeds the supported date range.");
                }

                result.Add(task.Id, aligned);
                remaining.Remove(task);
            }
        }

        // Results come back in input order, not in the dependency order they were computed in.
        return [.. tasks.Select(task => result[task.Id])];
    }

    /// <summary>Evaluates consistency and readiness rules without mutating project data.</summary>
    public static IEnumerable<ScheduleIssue> Issues(RenovationControl control)
    {
        // One expense can count toward both its budget item total and its payment total.
        var spent = control.Expenses.Where(item => item.Budget is not null).GroupBy(item => item.Budget!.Value)
            .ToDictionary(group => group.Key, group => group.Sum(item => item.Amount));
        var paid = control.Expenses.Where(item => item.Payment is not null)
            .GroupBy(item => item.Payment!.Value)
            .ToDictionary(group => group.Key, group => group.Sum(item => item.Amount));
        foreach (var task in control.Tasks)
        {
            var dependencies = control.Tasks.Where(item => task.Dependencies.Contains(item.Id)).ToArray();
            // The issue carries the latest dependency Ready value as the date the task could
            // start.
            if (dependencies.Length > 0 && dependencies.Max(item => item.Ready) > task.Start)
            {
                yield return new ScheduleIssue(ScheduleIssueKind.DependencyOrder, task.Id, task.Name,
                    dependencies.Max(item => item.Ready));
            }

            // Once a task has left Planned, every dependency must be Complete and carry an
            // actual finish.
            if (task.State is not RenovationTaskState.Planned
                && dependencies.Any(item => item.State is not RenovationTaskState.Complete || item.ActualFinish is null))
            {
                yield return new ScheduleIssue(ScheduleIssueKind.CompletionUnconfirmed, task.Id, task.Name);
            }

            // An actual start must come on or after a dependency's actual finish plus its
            // PauseDays plus one. For example, a finish on day 10 with 2 pause days requires a
            // start on day 13 or later.
            if (task.ActualStart is { } actual && dependencies.Any(item => item.ActualFinish is { } finish
                && finish.AddDays(item.PauseDays + 1) > actual))
            {
                yield return new ScheduleIssue(ScheduleIssueKind.ActualDependencyOrder, task.Id, task.Name);
            }

            // This reuses CompletionUnconfirmed, so one task can yield that kind twice.
            if (task.State == RenovationTaskState.Complete
                && (task.ActualStart is null || task.ActualFinish is null))
            {
                yield return new ScheduleIssue(ScheduleIssueKind.CompletionUnconfirmed, task.Id, task.Name);
            }

            if (task.PauseDays > 0 && string.IsNullOrWhiteSpace(task.Source))
            {
                yield return new ScheduleIssue(ScheduleIssueKind.PauseSourceMissing, task.Id, task.Name);
            }
        }

        foreach (var check in control.Acceptance)
        {
            // Only an explicit false is reported as out of tolerance.
            if (check.MeetsTolerance == false)
            {
                yield return new ScheduleIssue(ScheduleIssueKind.AcceptanceOutOfTolerance, check.Id, check.Name);
            }

            if ((check.Minimum is not null || check.Maximum is not null)
                && (check.Measured is null || string.IsNullOrWhiteSpace(check.Source)))
            {
                yield return new ScheduleIssue(ScheduleIssueKind.AcceptanceInputMissing, check.Id, check.Name);
            }
        }

        foreach (var item in control.Budget)
        {
            // A budget item with no expenses counts as zero spent.
            if (spent.GetValueOrDefault(item.Id) > item.PlannedCost)
            {
                yield return new ScheduleIssue(ScheduleIssueKind.ExpenseOverBudget, item.Id, item.Name);
            }

            // Only Materials and Equipment lines are checked for shortage, and the issue carries
            // RequiredBy.
            if (item.Category is CostCategory.Materials or CostCategory.Equipment && item.Received < item.Quantity)
            {
                yield return new ScheduleIssue(ScheduleIssueKind.MaterialShortage, item.Id, item.Name, item.RequiredBy);
            }
        }

        // A payment with no linked expenses counts as zero paid.
        foreach (var payment in control.Payments.Where(item => paid.GetValueOrDefault(item.Id) > item.Amount))
        {
            yield return new ScheduleIssue(ScheduleIssueKind.PaymentOverpaid, payment.Id, payment.Name);
        }
    }
}
