namespace ZenriZo.App.Sheets;

using System.Collections.Immutable;
using ForgeCanvas.Geometry;
using ForgeCanvas.Scene;
using ZenriZo.Domain.Model;
using SkiaSharp;

/// <summary>The scaled backdrop, rebuilt when the document gains it or its attachment is replaced.</summary>
public sealed class UnderlayLayer
{
    private readonly CanvasLayer layer;
    private ImageItem? item;
    private string? shownAttachment;
    // ImmutableArray compares by reference, so a replaced attachment rebuilds even at the same length.
    private ImmutableArray<byte> shownContent;

    public UnderlayLayer(CanvasLayer layer) => this.layer = layer;

    public void Show(Underlay? underlay, ImmutableDictionary<string, ImmutableArray<byte>> attachments)
    {
        // A hidden underlay, no underlay, or a missing attachment all remove whatever image is
        // currently shown.
        if (underlay is null || !underlay.IsVisible || !attachments.TryGetValue(underlay.Attachment, out var content))
        {
            Clear();
            return;
        }
        if (item is null || shownAttachment != underlay.Attachment || shownContent != content)
        {
            Clear();
            // If the bytes cannot be decoded, nothing is shown; item stays null, so the next call
            // tries to decode again.
            if (Decode(content) is not { } image) return;
            item = new ImageItem(image, Area(underlay), underlay.Opacity) { IsSelectable = false };
            shownAttachment = underlay.Attachment;
            shownContent = content;
            layer.Add(item);
            return;
        }
        // Same picture: just move / rescale / fade it, without decoding it again.
        item.Place(Area(underlay), underlay.Opacity);
    }

    public static SKImage? Decode(ImmutableArray<byte> content)
    {
        // The bytes are copied into SKData so that the decoded image does not depend on the
        // array's memory.
        using var data = SKData.CreateCopy(content.AsSpan());
        return SKImage.FromEncodedData(data);
    }

    private void Clear()
    {
        // The item is taken off the layer before it is disposed, so the layer never holds a
        // disposed image.
        if (item is not null)
        {
            layer.Remove(item);
            item.Dispose();
            item = null;
        }
        // shownContent is not reset, because a rebuild is forced anyway by item being null.
        shownAttachment = null;
    }

    private static Aabb Area(Underlay underlay) =>
        new(underlay.TopLeft.X, underlay.TopLeft.Y, underlay.BottomRight.X, underlay.BottomRight.Y);
}
