using System;

namespace ForgeCanvas.Editing;

/// <summary>Command backed by a pair of delegates that capture the state to modify.</summary>
public sealed class DelegateCommand : ICanvasCommand
{
    /// <summary>
    /// Both delegates must capture whatever state they need; the command holds nothing else.
    /// </summary>
    private readonly Action execute;
    private readonly Action undo;

    public DelegateCommand(string description, Action execute, Action undo)
    {
        this.execute = execute;
        this.undo = undo;
        Description = description;
    }

    public string Description { get; }

    /// <summary>
    /// Called again on redo, so it must be repeatable after Undo.
    /// </summary>
    public void Execute() => execute();

    public void Undo() => undo();
}
