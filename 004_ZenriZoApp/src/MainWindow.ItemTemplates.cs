/*
 * Builds Avalonia templates in code for the window's item lists. Each data template makes a fresh
 * control for an item and binds it to one of the item's properties by name, resolved at run time,
 * so a misspelled name is not caught when compiling. The two panel templates supply wrap panels
 * with tight or wide spacing.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Media;
using ZenriZo.App.Services;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
    private static readonly IDataTemplate CheckItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var checkBox = new CheckBox();
        checkBox.Bind(ContentControl.ContentProperty, new Binding("Name"));
        // IsChecked binds two-way by default in Avalonia, so ticking the box writes back to the
        // item's IsChecked.
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsChecked"));
        return checkBox;
    });

    private static readonly IDataTemplate TextItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("Text"));
        return textBlock;
    });

    private static readonly IDataTemplate DescriptionItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("Description"));
        return textBlock;
    });

    /// <summary>
    /// A FuncTemplate builds a new panel on each call, because one panel instance cannot serve as
    /// the items host of two controls.
    /// </summary>
    private static readonly ITemplate<Panel?> CompactWrapPanelTemplate =
        new FuncTemplate<Panel?>(() => new WrapPanel { ItemSpacing = 2, LineSpacing = 2 });

    private static readonly IDataTemplate LabelItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("Label"));
        return textBlock;
    });

    /// <summary>
    /// Public, unlike most of the templates here, so code outside this class can pair it with
    /// TileItemTemplate.
    /// </summary>
    public static readonly ITemplate<Panel?> WideWrapPanelTemplate =
        new FuncTemplate<Panel?>(() => new WrapPanel { ItemSpacing = 6, LineSpacing = 6 });

    public static readonly IDataTemplate TileItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        // The fixed 80-pixel width gives every tile the same cell size, so tiles line up in rows
        // inside the wrap panel.
        var panel = new StackPanel
        {
            Width = 80,
            Spacing = 2,
        };
        // The tooltip shows the full Label, which the caption below may cut off.
        panel.Bind(ToolTip.TipProperty, new Binding("Label"));

        var tile = new Border();
        tile.Classes.Add("tile");
        var preview = new Image
        {
            Width = 48,
            Height = 48,
            Stretch = Stretch.Uniform,
        };
        // Preview passes through the PngImage converter before it reaches Source.
        preview.Bind(Image.SourceProperty, new Binding("Preview")
        {
            Converter = ZenriZo.App.ViewModels.Converters.PngImage,
        });
        tile.Child = preview;
        panel.Children.Add(tile);

        var caption = new TextBlock
        {
            FontSize = 11,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            MaxHeight = 28,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        caption.Bind(TextBlock.TextProperty, new Binding("Label"));
        panel.Children.Add(caption);

        return panel;
    });

    private static readonly IDataTemplate StatusItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("Status"));
        return textBlock;
    });
}
