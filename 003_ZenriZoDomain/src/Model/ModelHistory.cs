/*
 * Keeps the current snapshot, a bounded list of earlier snapshots for undo and a stack for redo,
 * each paired with the description of the step. Apply records a new step and discards redo. Undo
 * and Redo move snapshots between the two collections. Reset empties both. When IsReadOnly is set,
 * every mutator does nothing.
 */
namespace ZenriZo.Domain.Model;

/// <summary>Линейная история дискретных снимков модели. Каждый снимок — неизменяемое значение,
/// поэтому undo/redo исключает дрейф, а команда и результат не могут быть рассинхронизированы.</summary>
public sealed class ModelHistory<T> where T : class
{
    public event EventHandler? Changed;
    public T Current { get; private set; }
    public bool IsReadOnly { get; init; }

    public int Capacity { get; set; } = 200;
    public bool CanUndo => !IsReadOnly && undo.Count > 0;
    public bool CanRedo => !IsReadOnly && redo.Count > 0;
    public string? UndoDescription => undo.Last?.Value.Description;
    public string? RedoDescription => redo.TryPeek(out var snapshot) ? snapshot.Description : null;

    public void Apply(T next, string description)
    {
        if (IsReadOnly) return;
        // An unchanged or equal snapshot creates no undo entry and raises no Changed.
        if (ReferenceEquals(next, Current) || next.Equals(Current)) return;

        undo.AddLast((Current, description));
        while (undo.Count > Capacity) undo.RemoveFirst();
        redo.Clear();
        Current = next;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Undo()
    {
        if (IsReadOnly) return;
        var last = undo.Last; if (last is null) return;

        undo.RemoveLast();
        // The undone step's description travels with it, so RedoDescription names the same action.
        redo.Push((Current, last.Value.Description));
        Current = last.Value.State;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Redo()
    {
        if (IsReadOnly) return;
        if (!redo.TryPop(out var next)) return;

        undo.AddLast((Current, next.Description));
        Current = next.State;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Полная замена состояния: старые пути undo/redo к нему не ведут.</summary>
    public void Reset(T state)
    {
        if (IsReadOnly) return;
        undo.Clear();
        redo.Clear();
        Current = state;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A linked list lets the oldest entries be dropped from the front while undo takes from the
    /// back.
    /// </summary>
    private readonly LinkedList<(T State, string Description)> undo = [];
    private readonly Stack<(T State, string Description)> redo = [];
}
