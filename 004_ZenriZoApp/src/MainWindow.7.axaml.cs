/*
 * Builds, in code, two item templates for the main window, each call returning a fresh control
 * tree. Build_17 lays out one row as a seven-column grid whose cells bind to properties of the
 * row's data context: four read-only text blocks, two text boxes and a check box. Build_18 gives a
 * wrapping text block that shows the item itself.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using ZenriZo.App.Services;

namespace ZenriZo.App;

public partial class MainWindow : Window, IShell
{
    private partial class XamlClosure_8
    {
        /// <summary>Row template: version, status and detail text, name box, game version, settings toggle and source field.</summary>
        public static object Build_17(IServiceProvider serviceProvider)
        {
            // The six fixed columns take 140+200+110+130+90+200 = 870 units. The first "*" column
            // gets whatever width is left, so on a narrow row the version text shrinks and is
            // trimmed with an ellipsis.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,140,200,110,130,90,200"),
                Margin = new Thickness(0, 1)
            };

            // No Grid.SetColumn call here, so this block sits in column 0 by default.
            var version = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            version.Bind(TextBlock.TextProperty, new Binding("PkVersion"));
            grid.Children.Add(version);

            var status = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(status, 1);
            status.Bind(TextBlock.TextProperty, new Binding("Status"));
            grid.Children.Add(status);

            var detail = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(detail, 2);
            detail.Bind(TextBlock.TextProperty, new Binding("Detail"));
            grid.Children.Add(detail);

            var romName = new TextBox
            {
                Margin = new Thickness(0, 0, 6, 0)
            };
            Grid.SetColumn(romName, 3);
            // With LostFocus, an edit is written back to RomName only when the box loses focus,
            // not on every keystroke.
            romName.Bind(TextBox.TextProperty, new Binding("RomName") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            grid.Children.Add(romName);

            var gameVersion = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetColumn(gameVersion, 4);
            gameVersion.Bind(TextBlock.TextProperty, new Binding("GameVersion"));
            grid.Children.Add(gameVersion);

            var settings = new CheckBox
            {
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetColumn(settings, 5);
            // The check box state binds to RsSettings.
            settings.Bind(CheckBox.IsCheckedProperty, new Binding("RsSettings"));
            grid.Children.Add(settings);

            // The placeholder shows only while the box is empty. Like the name box, this box
            // writes SourceText back only on lost focus.
            var source = new TextBox
            {
                Margin = new Thickness(8, 0, 0, 0),
                PlaceholderText = "https://…"
            };
            Grid.SetColumn(source, 6);
            source.Bind(TextBox.TextProperty, new Binding("SourceText") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            grid.Children.Add(source);

            return grid;
        }

        /// <summary>Line template: the item itself as wrapping text.</summary>
        public static object Build_18(IServiceProvider serviceProvider)
        {
            var line = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 1)
            };
            // A Binding with no path binds to the DataContext itself, so a string item, for
            // example, is shown as its own text.
            line.Bind(TextBlock.TextProperty, new Binding());
            return line;
        }
    }
}
