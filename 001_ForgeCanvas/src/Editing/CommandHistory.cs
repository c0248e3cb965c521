namespace ForgeCanvas.Editing;

/// <summary>Undo/redo stack of canvas commands (limited to <see cref="Capacity"/> steps).</summary>
public sealed class CommandHistory
{
    /// <summary>
    /// A linked list lets the oldest steps drop off the front when over Capacity, while undo and
    /// redo work at the end.
    /// </summary>
    private readonly LinkedList<ICanvasCommand> undo = new();
    private readonly Stack<ICanvasCommand> redo = new();
    private CompositeCommand? openTransaction;
    /// <summary>
    /// Counts nested BeginTransaction calls. Only the outermost call opens the composite, and only
    /// the outermost close records it.
    /// </summary>
    private int transactionDepth;

    /// <summary>Maximum number of undo steps.</summary>
    public int Capacity { get; set; } = 500;

    /// <summary>Raised when commands are executed, undone, redone or cleared.</summary>
    public event EventHandler? Changed;

    /// <summary>Indicates whether there is an undo step available.</summary>
    public bool CanUndo => this.undo.Count > 0 && this.transactionDepth == 0;

    /// <summary>Indicates whether there is a redo step available.</summary>
    public bool CanRedo => this.redo.Count > 0 && this.transactionDepth == 0;

    /// <summary>Description of the next undo step.</summary>
    public string? UndoDescription => this.undo.Last?.Value.Description;

    /// <summary>Description of the next redo step.</summary>
    public string? RedoDescription => this.redo.TryPeek(out var c) ? c.Description : null;

    /// <summary>Executes a command and records it in the history.</summary>
    public void Execute(ICanvasCommand command)
    {
        command.Execute();
        this.Record(command);
    }

    /// <summary>Records an already-executed command (change recorded after a direct edit).</summary>
    public void Record(ICanvasCommand command)
    {
        // Inside a transaction, redo is not cleared and Changed is not raised until the outermost
        // scope ends.
        if (this.openTransaction is not null)
        {
            this.openTransaction.Commands.Add(command);
            return;
        }
        this.undo.AddLast(command);
        // With Capacity 500, recording a 501st step drops the oldest. Lowering Capacity only trims
        // at the next Record.
        while (this.undo.Count > this.Capacity)
        {
            this.undo.RemoveFirst();
        }
        // A new step discards the redo branch.
        this.redo.Clear();
        this.OnChanged();
    }

    /// <summary>
    /// Opens a transaction: commands recorded (and executed) until disposal are
    /// grouped into a single step. Without a transaction, each direct edit makes
    /// up an undo step.
    /// </summary>
    public IDisposable BeginTransaction(string description)
    {
        // Nested calls join the open composite, and their description is ignored.
        if (this.transactionDepth++ == 0)
        {
            this.openTransaction = new CompositeCommand(description);
        }
        return new TransactionScope(this);
    }

    /// <summary>Undoes the last command.</summary>
    public void Undo()
    {
        // CanUndo is false while a transaction is open, so Undo does nothing mid-transaction.
        if (!this.CanUndo)
        {
            return;
        }
        var command = this.undo.Last!.Value;
        this.undo.RemoveLast();
        command.Undo();
        this.redo.Push(command);
        this.OnChanged();
    }

    /// <summary>Redoes the last undone command.</summary>
    public void Redo()
    {
        if (!this.CanRedo)
        {
            return;
        }
        var command = this.redo.Pop();
        command.Execute();
        this.undo.AddLast(command);
        this.OnChanged();
    }

    /// <summary>Empties the history (e.g. when a file is loaded).</summary>
    public void Clear()
    {
        this.undo.Clear();
        this.redo.Clear();
        this.OnChanged();
    }

    private void EndTransaction()
    {
        if (--this.transactionDepth > 0)
        {
            return;
        }
        var composite = this.openTransaction!;
        this.openTransaction = null;
        // An empty transaction adds no step and raises no Changed.
        if (composite.Commands.Count > 0)
        {
            // openTransaction is already null here, so Record stores the composite as a single
            // step.
            this.Record(composite);
        }
    }

    private void OnChanged() => this.Changed?.Invoke(this, EventArgs.Empty);

    private sealed class CompositeCommand : ICanvasCommand
    {
        public CompositeCommand(string description)
        {
            this.Description = description;
            this.Commands = new List<ICanvasCommand>();
        }

        public string Description { get; }
        public List<ICanvasCommand> Commands { get; }

        public void Execute()
        {
            foreach (var command in this.Commands)
            {
                command.Execute();
            }
        }

        public void Undo()
        {
            // Reverse order, so each command is undone against the state it left behind.
            for (var i = this.Commands.Count - 1; i >= 0; i--)
            {
                this.Commands[i].Undo();
            }
        }
    }

    private sealed class TransactionScope : IDisposable
    {
        private CommandHistory? connectedHistory;
        private bool disposed;
        public TransactionScope(CommandHistory history) => this.connectedHistory = history;
        public void Dispose()
        {
            // A second Dispose must not decrement the depth again.
            if (this.disposed)
            {
                return;
            }
            this.disposed = true;
            this.connectedHistory!.EndTransaction();
        }
    }
}
