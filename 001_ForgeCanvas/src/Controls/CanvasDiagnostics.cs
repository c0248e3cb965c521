/*
 * Counts scene recordings and frame playbacks behind one lock. Recording and playback code report
 * each event, and readers get all five values as a single consistent copy.
 */
namespace ForgeCanvas.Controls;

/// <summary>Point-in-time measurements.</summary>
public readonly record struct CanvasDiagnosticsSnapshot(
    int SceneRecordings,
    TimeSpan LastSceneRecording,
    int LastItemsRecorded,
    int FramesPlayed,
    TimeSpan LastFramePlayback);

public sealed class CanvasDiagnostics
{
    private readonly Lock gate = new();
    /// <summary>
    /// Each report replaces the whole record under the lock, so a snapshot never mixes fields from
    /// two different updates.
    /// </summary>
    private CanvasDiagnosticsSnapshot state;

    public CanvasDiagnosticsSnapshot Snapshot()
    {
        lock (gate)
            return state;
    }

    internal void SceneRecorded(TimeSpan duration, int items)
    {
        lock (gate)
            state = state with
            {
                SceneRecordings = state.SceneRecordings + 1,
                LastSceneRecording = duration,
                LastItemsRecorded = items
            };
    }

    internal void FramePlayed(TimeSpan duration)
    {
        lock (gate)
            state = state with { FramesPlayed = state.FramesPlayed + 1, LastFramePlayback = duration };
    }
}
