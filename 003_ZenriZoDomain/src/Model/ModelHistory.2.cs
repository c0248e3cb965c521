namespace ZenriZo.Domain.Model;

/// <summary>
/// A bounded undo/redo history over an immutable document. Every applied change pushes the
/// state it replaced; undoing restores it and parks the detached state on the redo stack;
/// applying anything new discards the redo stack.
/// </summary>
/// <remarks>
/// The history references states, not deltas: the documents are immutable, so a state costs
/// what the change it undoes costs — the old record and the handful of records that refer to
/// it. It keeps undo infallible, since restoring is pointer assignment rather than
/// recomputation.
/// </remarks>
public sealed class ModelHistory<T>(T initial) where T : class
{
    /// <summary>
    /// When set, nothing can be applied, undone, redone or reset, and neither undo nor redo
    /// is offered.
    /// </summary>
    public bool IsReadOnly { get; init; }

    /// <summary>
    /// A linked list rather than a stack, so the oldest entry can be dropped from the front while
    /// undo works from the back.
    /// </summary>
    private readonly LinkedList<(T State, string Description)> undo = new();
    private readonly Stack<(T State, string Description)> redo = new();

    /// <summary>The most states the undo history keeps; the oldest are dropped first.</summary>
    public int Capacity { get; set; } = 200;

    /// <summary>Raised on apply, undo, redo and reset.</summary>
    public event EventHandler? Changed;

    public T Current { get; private set; } = initial;

    /// <summary>True when the history is writable and holds a state to go back to.</summary>
    public bool CanUndo => !IsReadOnly && undo.Count > 0;
    public bool CanRedo => !IsReadOnly && redo.Count > 0;
    /// <summary>
    /// The description names the change that undoing would reverse. It is null when there is no
    /// history.
    /// </summary>
    public string? UndoDescription => undo.Last?.Value.Description;
    public string? RedoDescription => redo.TryPeek(out var top) ? top.Description : null;

    /// <summary>
    /// Applies the state an operation produced. A no-op turned out by the operation — the
    /// command's own guards were wrong, or a geometric fact changed between command and
    /// pointer — pushes nothing, so Undo never steps over state it did not change.
    /// </summary>
    public void Apply(T next, string description)
    {
        if (IsReadOnly) return;
        // Both an identical reference and a value-equal state count as no change. Either way
        // nothing is pushed, the redo stack survives, and Changed is not raised.
        if (ReferenceEquals(next, Current) || next.Equals(Current)) return;
        // This stores the replaced state, paired with the description of the change that replaced
        // it.
        undo.AddLast((Current, description));
        while (undo.Count > Capacity) undo.RemoveFirst();
        // A new change forks the history, so the old redo branch no longer follows from Current.
        redo.Clear();
        Current = next;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Undo()
    {
        if (IsReadOnly) return;
        var node = undo.Last;
        if (node is null) return;
        undo.RemoveLast();
        // The description moves with the state, so Redo offers the same label Undo just showed.
        redo.Push((Current, node.Value.Description));
        Current = node.Value.State;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Redo()
    {
        if (IsReadOnly) return;
        if (!redo.TryPop(out var entry)) return;
        // The state being left goes back onto the undo list under the same description.
        undo.AddLast((Current, entry.Description));
        Current = entry.State;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adopts a state as the new baseline with no history either way — after a rebuild that
    /// is a new document rather than an edit to be undone.
    /// </summary>
    public void Reset(T state)
    {
        if (IsReadOnly) return;
        // Both stacks are cleared, so no undo can lead back across the new baseline.
        undo.Clear();
        redo.Clear();
        Current = state;
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
