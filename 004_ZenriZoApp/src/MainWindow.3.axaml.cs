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
    /// <summary>
    /// All bindings are string paths resolved against the inherited DataContext, so a renamed
    /// view-model property fails silently at runtime, not at compile time.
    /// </summary>
    private static StackPanel BuildTilingSection()
    {
        var panel = new StackPanel { Spacing = 6 };
        panel.Bind(IsVisibleProperty, new Binding("IsTilingVisible"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingDimensions });
        panel.Children.Add(TwoColumnRow("TileWidth", "TileHeight"));

        var patterns = new ComboBox { HorizontalAlignment = HorizontalAlignment.Stretch };
        patterns.Bind(ItemsControl.ItemsSourceProperty, new Binding("TilingPatterns"));
        patterns.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedTilingPattern"));
        panel.Children.Add(patterns);

        panel.Children.Add(new TextBlock { Text = Strings.TilingGapAngle });
        panel.Children.Add(TwoColumnRow("TileGap", "TileAngle"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingRowOffset });
        panel.Children.Add(BoundTextBox("TileRowOffset"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingOrigin, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(TwoColumnRow("TileOriginX", "TileOriginY"));

        panel.Children.Add(new TextBlock { Text = Strings.TilingMinimumCut });
        panel.Children.Add(BoundTextBox("TileMinimumCut"));

        var reuse = new CheckBox { Content = Strings.TilingReuse };
        reuse.Bind(CheckBox.IsCheckedProperty, new Binding("ReuseOffcuts"));
        panel.Children.Add(reuse);

        var apply = new Button { Content = Strings.WallApply };
        apply.Bind(Button.CommandProperty, new Binding("ApplyTilingCommand"));
        panel.Children.Add(apply);

        var optimize = new Button { Content = Strings.TilingOptimize };
        optimize.Bind(Button.CommandProperty, new Binding("OptimizeTilingCommand"));
        // Hidden rather than disabled while CanOptimizeTiling is false.
        optimize.Bind(IsVisibleProperty, new Binding("CanOptimizeTiling"));
        panel.Children.Add(optimize);

        var clear = new Button { Content = Strings.TilingClear };
        clear.Bind(Button.CommandProperty, new Binding("ClearTilingCommand"));
        panel.Children.Add(clear);

        var summary = new TextBlock();
        summary.Bind(TextBlock.TextProperty, new Binding("TilingSummary"));
        summary.TextWrapping = TextWrapping.Wrap;
        panel.Children.Add(summary);

        var error = new TextBlock();
        error.Bind(TextBlock.TextProperty, new Binding("TilingError"));
        // A resource observable re-reads UiDangerBrush when resources change, so the colour
        // follows a theme switch instead of being fixed at build time.
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("UiDangerBrush"));
        error.TextWrapping = TextWrapping.Wrap;
        // Hidden only while TilingError is null; any string value, even an empty one, keeps the
        // block shown.
        error.Bind(IsVisibleProperty, new Binding("TilingError") { Converter = ObjectConverters.IsNotNull });
        panel.Children.Add(error);

        return panel;
    }

    private static Grid TwoColumnRow(string leftPath, string rightPath)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 6
        };
        grid.Children.Add(BoundTextBox(leftPath));
        var right = BoundTextBox(rightPath);
        // The left box stays in the default column 0; only the right one needs an explicit column.
        Grid.SetColumn(right, 1);
        grid.Children.Add(right);
        return grid;
    }

    private static TextBox BoundTextBox(string path)
    {
        var box = new TextBox();
        // TextBox.Text binds two-way by default, so edits flow back to the view model.
        box.Bind(TextBox.TextProperty, new Binding(path));
        return box;
    }
}
