using ZenriZo.Export;
using ForgeCanvas.Rendering;

namespace ZenriZo.App.Sheets;

/// <summary>
/// The plan's type set, registered ahead of first measure: every bundled album face is registered
/// with the canvas, and PT Sans Narrow becomes the default family.
/// </summary>
public static class PlanFonts
{
    /// <summary>
    /// Lazy runs the registration once, thread-safely, however many callers ask for it.
    /// </summary>
    private static readonly Lazy<bool> Registration = new(() =>
    {
        foreach (var family in AlbumFonts.All())
            CanvasFonts.Register(family.Family, family.Typeface, family.Bold);
        // The default family is set after the loop, so that face is already registered when it is
        // made the default.
        CanvasFonts.DefaultFamily = "PT Sans Narrow";
        return true;
    });

    /// <summary>Registers the bundled faces idempotently; the album's and the canvas's faces are one set.</summary>
    public static void EnsureRegistered() => _ = Registration.Value;
}
