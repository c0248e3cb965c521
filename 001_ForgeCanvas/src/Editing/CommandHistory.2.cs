using System;
using System.Collections.Generic;

namespace ForgeCanvas.Editing;

/// <summary>
/// Undo/redo stack. Commands carry their own before/after state, so the
/// history stays independent of what they touch.
/// </summary>
public sealed class CommandHistory
{
    private readonly LinkedList<ICanvasCommand> undo = new();
    private readonly Stack<ICanvasCommand> redo = new();
    private CompositeCommand? openTransaction;
    private int transactionDepth;

    /// <summary>Oldest commands are dropped past this many.</summary>
    public int Capacity { get; set; } = 500;

    public event EventHandler? Changed;

    /// <summary>
    /// Undo and redo are blocked while a transaction is open so history cannot shift under the
    /// pending group.
    /// </summary>
    public bool CanUndo => undo.Count > 0 && transactionDepth == 0;
    public bool CanRedo => redo.Count > 0 && transactionDepth == 0;

    public string? UndoDescription => undo.Last?.Value.Description;
    public string? RedoDescription => redo.TryPeek(out var command) ? command.Description : null;

    /// <summary>Execute a command and record it.</summary>
    public void Execute(ICanvasCommand command)
    {
        command.Execute();
        Record(command);
    }

    /// <summary>Record a command whose effect is already applied.</summary>
    public void Record(ICanvasCommand command)
    {
        if (openTransaction is { } transaction)
        {
            // Inside a transaction the command joins the group, and the redo stack is kept until
            // the group is committed.
            transaction.Commands.Add(command);
            return;
        }
        undo.AddLast(command);
        // Capacity trims from the oldest end; the LinkedList makes that O(1).
        while (undo.Count > Capacity)
            undo.RemoveFirst();
        // Any new step invalidates the redo branch.
        redo.Clear();
        OnChanged();
    }

    /// <summary>
    /// Group every command recorded inside the scope into one undo step.
    /// Disposing commits the group; dispose it empty to record nothing.
    /// </summary>
    public IDisposable BeginTransaction(string description)
    {
        // Nested scopes share the outermost group; only its description is kept.
        if (transactionDepth++ == 0)
            openTransaction = new CompositeCommand(description);
        return new TransactionScope(this);
    }

    public void Undo()
    {
        if (!CanUndo)
            return;
        var command = undo.Last!.Value;
        undo.RemoveLast();
        command.Undo();
        redo.Push(command);
        OnChanged();
    }

    public void Redo()
    {
        if (!CanRedo)
            return;
        var command = redo.Pop();
        command.Execute();
        undo.AddLast(command);
        OnChanged();
    }

    public void Clear()
    {
        undo.Clear();
        redo.Clear();
        OnChanged();
    }

    private void EndTransaction()
    {
        // Only the outermost dispose commits the group.
        if (--transactionDepth > 0)
            return;
        var transaction = openTransaction!;
        openTransaction = null;
        // An empty group records nothing and so leaves redo intact.
        if (transaction.Commands.Count > 0)
            Record(transaction);
    }

    private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

    /// <summary>Several commands registered as a single undo step.</summary>
    private sealed class CompositeCommand : ICanvasCommand
    {
        public CompositeCommand(string description)
        {
            Description = description;
            Commands = [];
        }

        public string Description { get; }
        public List<ICanvasCommand> Commands { get; }

        public void Execute()
        {
            foreach (var command in Commands)
                command.Execute();
        }

        public void Undo()
        {
            // Reverse order undoes later commands before the earlier ones they may depend on.
            for (var i = Commands.Count - 1; i >= 0; i--)
                Commands[i].Undo();
        }
    }

    private sealed class TransactionScope(CommandHistory history) : IDisposable
    {
        private bool disposed;

        public void Dispose()
        {
            // Guards against a double dispose that would unbalance the depth count.
            if (disposed)
                return;
            disposed = true;
            history.EndTransaction();
        }
    }
}
