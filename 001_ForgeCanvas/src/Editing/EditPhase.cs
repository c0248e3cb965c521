namespace ForgeCanvas.Editing;

/// <summary>The stage of a drag handed to an <see cref="ICanvasEditHandler"/>.</summary>
public enum EditPhase
{
    /// <summary>The drag is under way: show the change, record nothing.</summary>
    Preview,

    /// <summary>The pointer was released: apply the change as one undo step.</summary>
    Commit,

    /// <summary>The drag was abandoned: put everything back.</summary>
    Cancel,
}
