/*
 * Builds the tiling settings panel in code, with each control bound by property path and no
 * explicit source, so it reads from and edits whatever data context the panel inherits. The
 * helpers are static and hold no state; TwoColumnRow places two bound text boxes side by side, and
 * BoundTextBox creates one text box bound to a single path. The panel keeps its controls in the
 * order they are added, top to bottom.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using ZenriZo.App.Views;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
    private static StackPanel BuildTilingSection()
    {
        var panel = new StackPanel { Spacing = 6 };
        // The whole section, including every button, is hidden whenever IsAvailable is false.
        panel.Bind(IsVisibleProperty, new Binding("IsAvailable"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingDimensions });
        panel.Children.Add(TwoColumnRow("PieceLength", "PieceWidth"));

        var patterns = new ComboBox { HorizontalAlignment = HorizontalAlignment.Stretch };
        patterns.Bind(ItemsControl.ItemsSourceProperty, new Binding("Patterns"));
        // The selection only shows when Pattern holds an item that is also in the Patterns
        // collection.
        patterns.Bind(ComboBox.SelectedItemProperty, new Binding("Pattern"));
        panel.Children.Add(patterns);

        panel.Children.Add(new TextBlock { Text = Strings.TilingGapAngle });
        panel.Children.Add(TwoColumnRow("Gap", "Angle"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingRowOffset });
        panel.Children.Add(BoundTextBox("RowOffset"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingOrigin, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(TwoColumnRow("OriginX", "OriginY"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingMinimumCut });
        panel.Children.Add(BoundTextBox("MinimumCut"));

        var reuse = new CheckBox { Content = Strings.TilingReuse };
        reuse.Bind(CheckBox.IsCheckedProperty, new Binding("ReuseOffcuts"));
        panel.Children.Add(reuse);

        var apply = new Button { Content = Strings.WallApply };
        // The Apply button reuses the wall section's label, but it runs this section's
        // ApplyCommand.
        apply.Bind(Button.CommandProperty, new Binding("ApplyCommand"));
        panel.Children.Add(apply);

        var optimize = new Button { Content = Strings.TilingOptimize };
        optimize.Bind(Button.CommandProperty, new Binding("OptimizeCommand"));
        // Hidden rather than disabled on walls: only a floor's origin is optimised.
        optimize.Bind(IsVisibleProperty, new Binding("IsFloor"));
        panel.Children.Add(optimize);

        var clear = new Button { Content = Strings.TilingClear };
        clear.Bind(Button.CommandProperty, new Binding("ClearCommand"));
        panel.Children.Add(clear);

        var summary = new TextBlock();
        summary.Bind(TextBlock.TextProperty, new Binding("Summary"));
        summary.TextWrapping = TextWrapping.Wrap;
        panel.Children.Add(summary);

        var error = new TextBlock();
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        // Taking the brush as a resource observable lets the error colour follow changes to the
        // UiDangerBrush resource instead of keeping the value found at build time.
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("UiDangerBrush"));
        error.TextWrapping = TextWrapping.Wrap;
        // Hidden only while Error is null; any string value, even an empty one, keeps the
        // block shown.
        error.Bind(IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        panel.Children.Add(error);

        return panel;
    }

    private static Grid TwoColumnRow(string leftPath, string rightPath)
    {
        // Two star columns split the row's width equally between the two boxes, with a 6-unit gap
        // between them.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 6
        };
        grid.Children.Add(BoundTextBox(leftPath));
        var right = BoundTextBox(rightPath);
        // The left box needs no SetColumn call because a grid child sits in column 0 by default.
        Grid.SetColumn(right, 1);
        grid.Children.Add(right);
        return grid;
    }

    private static TextBox BoundTextBox(string path)
    {
        var box = new TextBox();
        box.Bind(TextBox.TextProperty, new Binding(path));
        return box;
    }
}
