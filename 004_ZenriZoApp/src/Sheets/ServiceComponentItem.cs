/*
 * Draws a service component as a white rectangle centred on its position, outlined in its service
 * system's colour, with its name as a label on top. The editor moves it either by an offset or by
 * dragging its single centre grip, and both routes go through SetPosition. SetPosition builds a
 * record copy carrying the new position, rejects positions the position type reports as invalid,
 * and then notifies listeners. CaptureState and RestoreState pass the Component record back and
 * forth for undo.
 */
namespace ZenriZo.App.Sheets;

using Avalonia;
using ForgeCanvas.Editing;
using ForgeCanvas.Geometry;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Model;
using SkiaSharp;

/// <summary>Fixed services shown like other three-dimensional fixtures in plan.</summary>
public sealed class ServiceComponentItem : CanvasItem, IEditableItem
{
    private readonly int scale;

    public ServiceComponentItem(ServiceComponent component, int scale)
    {
        Component = component;
        this.scale = scale;
        Tag = component.Id;
    }

    public ServiceComponent Component { get; private set; }

    /// <summary>
    /// The footprint is centred on Position, so Position (100, 50) with Width 40 and Depth 20 gives
    /// bounds (80, 40) to (120, 60); the label is not added.
    /// </summary>
    public override Aabb Bounds => new(
        (double)(Component.Position.X - Component.Width / 2), (double)(Component.Position.Y - Component.Depth / 2),
        (double)(Component.Position.X + Component.Width / 2), (double)(Component.Position.Y + Component.Depth / 2));

    private SKRect Rectangle => SKRect.Create(
        (float)(Component.Position.X - Component.Width / 2), (float)(Component.Position.Y - Component.Depth / 2),
        (float)Component.Width, (float)Component.Depth);

    public override void Render(RenderContext context)
    {
        var colour = ServiceColor.Of(Component.System);
        context.Canvas.DrawRect(Rectangle, context.Fill(new FillStyle(SKColors.White)));
        context.Canvas.DrawRect(Rectangle, context.Stroke(new StrokeStyle(colour, LineWeight.PaperMillimetres(0.3))));
        // Names longer than 16 characters are cut to 16 and given an ellipsis, so a 20-character
        // name becomes a 17-character label.
        var label = Component.Name.Length > 16 ? Component.Name[..16] + "…" : Component.Name;
        // The text size is the smaller of 2 * scale and the width per label character: scale 5,
        // width 60 and a 12-character label give min(10, 5) = 5. Max(1, …) keeps an empty name
        // from dividing by zero.
        new TextItem(new Point((double)Component.Position.X, (double)Component.Position.Y), label,
            new TextStyle(colour, Math.Min(2 * scale, (double)Component.Width / Math.Max(1, label.Length))))
            .Render(context);
    }

    public override void DrawHighlight(RenderContext context, StrokeStyle highlight) =>
        context.Canvas.DrawRect(Rectangle, context.Stroke(highlight));

    /// <summary>
    /// The only grip has Id 0, and MoveGrip ignores any other id.
    /// </summary>
    public override IEnumerable<Grip> GetGrips() =>
        [new Grip(0, new Point((double)Component.Position.X, (double)Component.Position.Y), GripKind.Endpoint)];

    public override void CollectSnapTargets(SnapTargets targets) =>
        targets.AddPoint(new Point((double)Component.Position.X, (double)Component.Position.Y), SnapKind.Node);

    /// <summary>
    /// The current record is returned as is; moves replace Component with a copy rather than
    /// changing this one.
    /// </summary>
    public object CaptureState() => Component;

    public void RestoreState(object state)
    {
        Component = (ServiceComponent)state;
        NotifyChanged();
    }

    public void MoveBy(Vector offset) => SetPosition(
        Component.Position.X + (decimal)offset.X, Component.Position.Y + (decimal)offset.Y);

    public void MoveGrip(Grip grip, Point position)
    {
        if (grip.Id == 0) SetPosition((decimal)position.X, (decimal)position.Y);
    }

    private void SetPosition(decimal x, decimal y)
    {
        var changed = Component.Position with { X = x, Y = y };
        // Validity is checked before Component is replaced, so a rejected move leaves the item
        // unchanged and sends no notification.
        if (!changed.IsValid) throw new ArgumentOutOfRangeException(nameof(x), "Service component position is outside the supported drawing range.");
        Component = Component with { Position = changed };
        NotifyChanged();
    }
}

/// <summary>
/// Maps each service system to its outline and text colour; any system not listed here is drawn
/// dark green.
/// </summary>
internal static class ServiceColor
{
    public static SKColor Of(ServiceSystem system) => system switch
    {
        ServiceSystem.Refrigerant => SKColors.RoyalBlue,
        ServiceSystem.HeatingReturn => SKColors.Firebrick,
        ServiceSystem.Ventilation => SKColors.SaddleBrown,
        ServiceSystem.HeatingSupply => SKColors.DarkOrange,
        ServiceSystem.HotWater => SKColors.DarkGoldenrod,
        ServiceSystem.Sewer => SKColors.DarkViolet,
        ServiceSystem.Condensate => SKColors.Teal,
        _ => SKColors.DarkGreen,
    };
}
