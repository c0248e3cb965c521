/*
 * Tracks touch contacts by id and turns their movement into viewport changes. One contact pans,
 * and two contacts pan and pinch-zoom around their midpoint. Begin adds a contact, Move updates it
 * and End removes it. When the last contact lifts, the final speed can continue as inertia, which
 * AdvanceInertia applies and decays over each elapsed interval.
 */
using Avalonia;

namespace ForgeCanvas.Viewing;

/// <summary>Turns one or two active touch contacts into pan, zoom, and inertia commands.</summary>
public sealed class TouchNavigation
{
    private readonly Dictionary<int, Point> contacts = new();
    private Viewport viewport;
    private bool gesture;
    private double lastMove;
    private Vector velocity;

    public TouchNavigation(Viewport viewport)
    {
        this.viewport = viewport;
        SingleFingerNavigation = true;
    }

    /// <summary>False when the active tool should receive one-finger contact.</summary>
    public bool SingleFingerNavigation { get; set; }

    /// <summary>
    /// When SingleFingerNavigation is off, a lone contact navigates only after a two-finger gesture
    /// has started. That gesture flag stays set until every contact lifts.
    /// </summary>
    public bool IsNavigating => contacts.Count > 0 && (SingleFingerNavigation || gesture);
    public bool HasInertia { get; private set; }

    public bool Contains(int id) => contacts.ContainsKey(id);

    public bool Begin(int id, Point position, double seconds)
    {
        Validate(position, seconds);
        HasInertia = false;
        velocity = default;
        // A new id is ignored once ten contacts are held, but an existing id is always updated.
        if (contacts.Count < 10 || contacts.ContainsKey(id)) contacts[id] = position;
        gesture |= contacts.Count >= 2;
        lastMove = seconds;
        return IsNavigating;
    }

    public bool Move(int id, Point position, double seconds)
    {
        Validate(position, seconds);
        if (!contacts.TryGetValue(id, out var old)) return IsNavigating;
        var wasNavigating = IsNavigating;
        // The first two contacts are captured before the update so the pinch compares old and new
        // positions of the same pair.
        var before = contacts.Values.Take(2).ToArray();
        contacts[id] = position;
        if (!wasNavigating) { lastMove = seconds; return false; }
        var after = contacts.Values.Take(2).ToArray();
        Vector instantaneous;
        if (before.Length >= 2)
        {
            var oldCenter = Midpoint(before[0], before[1]);
            var newCenter = Midpoint(after[0], after[1]);
            var oldSpan = ((Vector)(before[1] - before[0])).Length;
            var newSpan = ((Vector)(after[1] - after[0])).Length;
            // If either span is under one pixel, the scale is left unchanged to avoid dividing by
            // a near-zero distance. Other ratios are clamped to the viewport limits.
            var newScale = oldSpan < 1 || newSpan < 1
                ? viewport.Scale
                : Math.Clamp(viewport.Scale * newSpan / oldSpan, viewport.MinScale, viewport.MaxScale);
            var anchor = viewport.ToWorld(oldCenter);
            // The offset is chosen so that anchor × newScale + offset equals newCenter, which pins
            // the anchored world point to the new midpoint.
            viewport.Set(newScale,
                new Vector(newCenter.X - anchor.X * newScale, newCenter.Y - anchor.Y * newScale));
            instantaneous = newCenter - oldCenter;
        }
        else
        {
            instantaneous = position - old;
            viewport.PanBy(instantaneous);
        }

        var dt = seconds - lastMove;
        // Speed counts only for moves within 200 ms of the previous one, and the 8 ms floor damps
        // spikes. For example, 12 pixels in 4 ms gives 1500 pixels per second, not 3000.
        velocity = dt is > 0 and <= .200 ? instantaneous / Math.Max(.008, dt) : default;
        if (velocity.Length > 6000) velocity = velocity / velocity.Length * 6000;
        lastMove = seconds;
        return true;
    }

    public bool End(int id, double seconds)
    {
        var wasNavigating = IsNavigating;
        contacts.Remove(id);
        if (contacts.Count == 0)
        {
            gesture = false;
            // Inertia starts only if navigation was active, the final move came at most 120 ms
            // before release, and the speed is at least 80.
            HasInertia = wasNavigating && seconds - lastMove is >= 0 and <= .12 && velocity.Length >= 80;
            if (!HasInertia) velocity = default;
        }

        return wasNavigating;
    }

    public void AdvanceInertia(double elapsed)
    {
        if (!HasInertia || !double.IsFinite(elapsed) || elapsed <= 0 || elapsed > .2)
        {
            HasInertia = false;
            return;
        }

        var drag = Math.Exp(-9 * elapsed);
        // Panning by velocity × (1 − drag)/9 is the exact distance travelled under exponential
        // decay at rate 9 over the interval. Over 1/60 s, the speed keeps about 86%.
        viewport.PanBy(velocity * ((1 - drag) / 9));
        velocity *= drag;
        if (velocity.Length < 10) HasInertia = false;
    }

    public void Cancel()
    {
        contacts.Clear();
        gesture = false;
        velocity = default;
        HasInertia = false;
    }

    private static Point Midpoint(Point a, Point b) => new((a.X + b.X) / 2, (a.Y + b.Y) / 2);

    private static void Validate(Point position, double seconds)
    {
        if (!double.IsFinite(position.X) || !double.IsFinite(position.Y) ||
            !double.IsFinite(seconds) || Math.Abs(position.X) > 1e6 || Math.Abs(position.Y) > 1e6)
            throw new ArgumentException("Invalid touch contact coordinates or timestamp.");
    }
}
