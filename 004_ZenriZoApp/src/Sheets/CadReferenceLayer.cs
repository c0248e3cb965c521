using System.Linq;
using Avalonia;
using ForgeCanvas.Rendering;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Model;
using SkiaSharp;

namespace ZenriZo.App.Sheets;

/// <summary>
/// The imported drawing shown underneath the plan, as one layer of the scene.
/// </summary>
public sealed class CadReferenceLayer(CanvasLayer layer)
{
    private CadReference? shown;

    /// <summary>
    /// Puts the reference on the canvas; passing null takes it off, as does a
    /// reference that has been hidden or holds nothing near the plan.
    /// </summary>
    public void Show(CadReference? reference)
    {
        // Showing the same reference again does nothing, so a change inside the same instance,
        // such as opacity or hidden layers, shows only after Clear or after another reference is
        // shown.
        if (ReferenceEquals(shown, reference))
        {
            return;
        }

        shown = reference;
        layer.Clear();
        // The previous content was already cleared above, so a hidden or distant reference leaves
        // the layer empty.
        if (reference is null || !reference.IsVisible || !reference.FitsPlan())
        {
            return;
        }

        // Opacity is expected in 0..1; 0.5 gives alpha 127.
        var colour = SKColors.SlateGray.WithAlpha((byte)(255 * reference.Opacity));
        var style = new StrokeStyle(colour, LineWeight.Pixels(1));
        foreach (var stroke in reference.Drawing.Strokes
            .Where(stroke => !reference.HiddenLayers.Contains(stroke.Layer)))
        {
            // Without projection, a stroke with any point off the plane (beyond 1e-6) is dropped
            // whole rather than flattened.
            if (!reference.ProjectToPlane
                && stroke.Points.Any(point => Math.Abs(point.Z) > 1e-6))
            {
                continue;
            }

            layer.Add(new PolylineItem(
                [.. stroke.Points.Select(point => WallItem.ToPoint(reference.Point(point).ToVec2()))],
                stroke.Closed, style)
            {
                IsSelectable = false,
            });
        }

        // Labels follow the same layer and plane rules as strokes.
        foreach (var label in reference.Drawing.Labels
            .Where(label => !reference.HiddenLayers.Contains(label.Layer)
                && (reference.ProjectToPlane || Math.Abs(label.Point.Z) <= 1e-6)))
        {
            // Height is scaled from drawing units to millimetres, and the angle is negated and
            // turned into radians.
            layer.Add(new TextItem(WallItem.ToPoint(reference.Point(label.Point).ToVec2()),
                label.Text, new TextStyle(colour,
                    label.Height * (double)reference.MillimetresPerUnit),
                horizontal: HorizontalAnchor.Left, vertical: VerticalAnchor.Middle,
                rotation: -label.Rotation * Math.PI / 180)
            {
                IsSelectable = false,
            });
        }
    }

    /// <summary>
    /// Takes the reference off the canvas.
    /// </summary>
    public void Clear()
    {
        shown = null;
        layer.Clear();
    }
}
