/*
 * Builds the controls for one estimate row: the template ignores both arguments it is given and
 * makes a fresh control tree per item, and every value arrives through bindings that resolve by
 * property name against the item set as DataContext. Each row holds both a caption and a column
 * grid, and the item's flags decide which one shows.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
    /// <summary>The estimate view lists its work rows with this template.</summary>
    public static readonly IDataTemplate LineRowTemplate = new FuncDataTemplate<EstimateWorkRow>((_, _) => BuildLineRow());

    //  One estimate entry: a group caption, or a line with its cells laid out in fixed columns.
    private static Control BuildLineRow()
    {
        // A Panel stacks its children on top of each other, so the caption and the row share one
        // spot; the IsHeading and IsWork bindings must keep only one of them visible.
        Panel root = new();

        // Headings reuse Title, the same property the work line shows in its first column.
        TextBlock caption = new() { FontWeight = FontWeight.SemiBold, Margin = new Thickness(0, 10, 0, 2) };
        caption.Bind(TextBlock.TextProperty, new Binding("Title"));
        caption.Bind(Visual.IsVisibleProperty, new Binding("IsHeading"));
        root.Children.Add(caption);

        // Only the first column is star-sized, so the name takes whatever width the six fixed
        // columns leave, and rows line up because every row uses the same widths.
        Grid row = new() { ColumnDefinitions = new ColumnDefinitions("*,180,110,60,110,130,60"), Margin = new Thickness(0, 1, 0, 1) };
        row.Bind(Visual.IsVisibleProperty, new Binding("IsWork"));
        root.Children.Add(row);

        // No column is set, so this lands in column 0.
        TextBlock name = new() { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        name.Bind(TextBlock.TextProperty, new Binding("Title"));
        row.Children.Add(name);

        TextBlock category = new() { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        category.Bind(TextBlock.TextProperty, new Binding("Place"));
        Grid.SetColumn(category, 1);
        row.Children.Add(category);

        // The quantity box and the counted figure stack vertically inside column 2.
        StackPanel quantityCell = new() { Margin = new Thickness(0, 0, 6, 0) };
        Grid.SetColumn(quantityCell, 2);
        TextBox quantity = new();
        // With LostFocus, the typed text reaches QuantityText only when the box loses focus, not
        // on each keystroke.
        quantity.Bind(TextBox.TextProperty, new Binding("QuantityText") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
        quantity.Bind(TextBox.FontWeightProperty, new Binding("IsManual") { Converter = Converters.ManualWeight });
        quantityCell.Children.Add(quantity);
        TextBlock suggested = new() { FontSize = 11, Opacity = 0.7 };
        suggested.Bind(TextBlock.TextProperty, new Binding("Counted"));
        // The counted figure appears only beneath a manually entered quantity.
        suggested.Bind(Visual.IsVisibleProperty, new Binding("IsManual"));
        quantityCell.Children.Add(suggested);
        row.Children.Add(quantityCell);

        TextBlock unit = new() { VerticalAlignment = VerticalAlignment.Center };
        unit.Bind(TextBlock.TextProperty, new Binding("Unit"));
        Grid.SetColumn(unit, 3);
        row.Children.Add(unit);

        TextBox unitPrice = new() { Margin = new Thickness(0, 0, 6, 0) };
        // Like quantity, the price is written back only when focus leaves.
        unitPrice.Bind(TextBox.TextProperty, new Binding("PriceText") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
        Grid.SetColumn(unitPrice, 4);
        row.Children.Add(unitPrice);

        TextBlock total = new() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        total.Bind(TextBlock.TextProperty, new Binding("Cost"));
        Grid.SetColumn(total, 5);
        row.Children.Add(total);

        // The check box sits right-aligned in the narrow last column.
        CheckBox included = new() { HorizontalAlignment = HorizontalAlignment.Right };
        included.Bind(CheckBox.IsCheckedProperty, new Binding("IsOwn"));
        Grid.SetColumn(included, 6);
        row.Children.Add(included);

        return root;
    }
}
