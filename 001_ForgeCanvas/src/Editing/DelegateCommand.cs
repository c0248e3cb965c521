namespace ForgeCanvas.Editing;

/// <summary>A command delegating its execution and reversal (used by geometry modifications).</summary>
public sealed class DelegateCommand : ICanvasCommand
{
    private readonly Action executeAction, undoAction;

    /// <summary>
    /// Neither delegate runs here. History.Execute applies the change, while History.Record expects
    /// it to be applied already.
    /// </summary>
    public DelegateCommand(string description, Action execute, Action undo)
    {
        this.executeAction = execute;
        this.undoAction = undo;
        this.Description = description;
    }

    /// <inheritdoc />
    public string Description { get; }

    /// <inheritdoc />
    public void Execute() => executeAction();
    /// <inheritdoc />
    public void Undo() => undoAction();
}
