namespace ForgeCanvas.Editing;

/// <summary>One undoable step kept by <see cref="CommandHistory"/>.</summary>
public interface ICanvasCommand
{
    /// <summary>The step's name shown for undo and redo.</summary>
    string Description { get; }

    /// <summary>Applies the step (also used for redo).</summary>
    void Execute();

    /// <summary>Reverses the step.</summary>
    void Undo();
}
