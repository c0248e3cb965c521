/*
 * Static value converters for Avalonia bindings, mapping view-model values to opacity, image and
 * font weight.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ZenriZo.Domain;

namespace ZenriZo.App.ViewModels;

public static class Converters
{
    public static readonly IValueConverter AvailableOpacity =
        new FuncValueConverter<bool, double>(available => available ? 1.0 : 0.45);

    /// <summary>
    /// A null byte array yields no image; otherwise the bytes are decoded into a Bitmap through a
    /// memory stream.
    /// </summary>
    public static readonly IValueConverter PngImage =
        new FuncValueConverter<byte[], Bitmap>(png => png is null ? null : new Bitmap(new System.IO.MemoryStream(png)));

    public static readonly IValueConverter ManualWeight =
        new FuncValueConverter<bool, FontWeight>(manual => manual ? FontWeight.Bold : FontWeight.Normal);
}
