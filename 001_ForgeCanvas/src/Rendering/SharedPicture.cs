using SkiaSharp;

namespace ForgeCanvas.Rendering;

/// <summary>
/// A recorded <see cref="SKPicture"/>, reference-counted so no holder can dispose a picture another holder is still
/// using.
/// </summary>
internal sealed class SharedPicture
{
    private readonly SKPicture picture;
    /// <summary>
    /// Starts at 1 because the object that creates it holds the first reference.
    /// </summary>
    private int references = 1;

    public SharedPicture(SKPicture picture) => this.picture = picture;

    public SKPicture Picture => picture;

    /// <summary>Returns the same picture with its reference count incremented, so the caller gets one owner's hold on it.</summary>
    public SharedPicture Acquire()
    {
        Interlocked.Increment(ref references);
        return this;
    }

    /// <summary>Gives up one owner's hold, disposing the underlying <see cref="SKPicture"/> when the last one's let go.</summary>
    public void Release()
    {
        // Only the release that brings the count to zero disposes, so a release after that would
        // act on an already disposed picture.
        if (Interlocked.Decrement(ref references) == 0)
            picture.Dispose();
    }
}
