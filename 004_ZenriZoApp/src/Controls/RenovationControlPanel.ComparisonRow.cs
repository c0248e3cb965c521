/*
 * Builds, in code, one row of a comparison table: a five-column grid whose text blocks bind to
 * Name, Area, Fixtures, Cost and Problems on the row's inherited data context, with units appended
 * by each binding's format.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace ZenriZo.App.Controls
{
    public partial class RenovationControlPanel : UserControl
    {
        private partial class ComparisonRowTemplate
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // Fixed pixel widths keep columns lined up across rows, since every row is a
                // separate grid with its own definitions.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("240,120,100,180,100"),
                    Margin = new Thickness(0, 3, 0, 3)
                };

                // The name stays in column 0 by default and is the only cell that wraps.
                var nameText = new TextBlock { TextWrapping = TextWrapping.Wrap };
                nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
                grid.Children.Add(nameText);

                var areaText = new TextBlock();
                Grid.SetColumn(areaText, 1);
                // The format drops trailing zeros, so 12.5 shows "12.5 м²" and 12.456 shows "12.46
                // м²".
                areaText.Bind(TextBlock.TextProperty, new Binding("Area") { StringFormat = "{0:0.##} м²" });
                grid.Children.Add(areaText);

                var countText = new TextBlock();
                Grid.SetColumn(countText, 2);
                countText.Bind(TextBlock.TextProperty, new Binding("Fixtures") { StringFormat = "{0} шт" });
                grid.Children.Add(countText);

                var costText = new TextBlock();
                Grid.SetColumn(costText, 3);
                // N2 adds group separators and two decimals, so 1234.5 gives "1,234.50 ₽" in an
                // English culture.
                costText.Bind(TextBlock.TextProperty, new Binding("Cost") { StringFormat = "{0:N2} ₽" });
                grid.Children.Add(costText);

                var problemsText = new TextBlock();
                Grid.SetColumn(problemsText, 4);
                // No StringFormat, so the problem count shows the source value's own string form,
                // unlike the cost column.
                problemsText.Bind(TextBlock.TextProperty, new Binding("Problems"));
                grid.Children.Add(problemsText);

                return grid;
            }
        }
    }
}
