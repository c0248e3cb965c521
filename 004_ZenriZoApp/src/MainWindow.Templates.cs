/*
 * Builds three reusable Avalonia data templates in code, each a FuncDataTemplate that creates a
 * fresh control tree whenever it is applied and wires that tree to the item's data by binding
 * paths. The checked row puts a checkbox and four bound text columns in a fixed-width grid. The
 * label shows only DisplayName. The entry button fades by IsAvailable through a converter and
 * sends clicks to a command on the enclosing Window's DataContext, passing the item itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace ZenriZo.App
{
    public partial class MainWindow
    {
        /// <summary>
        /// Both lambda parameters are ignored, so the same tree is built for any item type, and its
        /// bindings resolve against whatever DataContext the item supplies.
        /// </summary>
        internal static readonly IDataTemplate CheckedRowTemplate =
            new FuncDataTemplate<object>((_, _) => BuildCheckedRow());

        internal static readonly IDataTemplate LabelTemplate =
            new FuncDataTemplate<object>((_, _) => BuildLabel());

        internal static readonly IDataTemplate EntryButtonTemplate =
            new FuncDataTemplate<object>((_, _) => BuildEntryButton());

        private static Control BuildCheckedRow()
        {
            var row = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("30,260,240,240,*"),
                Margin = new Thickness(0, 1, 0, 1)
            };

            var check = new CheckBox();
            check.Bind(ToggleButton.IsCheckedProperty, new Binding("IsChecked"));
            row.Children.Add(check);

            row.Children.Add(CreateRowText(1, "DisplayName"));
            row.Children.Add(CreateRowText(2, "Category"));

            var code = CreateRowText(3, "Code");
            // The font list falls back to the generic monospace family when Consolas is not
            // installed.
            code.FontFamily = new FontFamily("Consolas, monospace");
            row.Children.Add(code);

            var detail = CreateRowText(4, "Detail");
            detail.Opacity = 0.75;
            row.Children.Add(detail);

            return row;
        }

        /// <summary>
        /// For example, CreateRowText(3, "Code") yields wrapped, vertically centred text in the
        /// fourth column showing the item's Code.
        /// </summary>
        private static TextBlock CreateRowText(int column, string path)
        {
            var text = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(text, column);
            text.Bind(TextBlock.TextProperty, new Binding(path));
            return text;
        }

        private static Control BuildLabel()
        {
            var label = new TextBlock();
            label.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            return label;
        }

        private static Control BuildEntryButton()
        {
            var button = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Background = Brushes.Transparent,
                Padding = new Thickness(8, 6, 8, 6)
            };
            // Only opacity follows IsAvailable here; this binding does not set IsEnabled.
            button.Bind(Visual.OpacityProperty, new Binding("IsAvailable")
            {
                Converter = ViewModels.Converters.AvailableOpacity
            });
            // The button's own context is the item, so the command is found by walking up to the
            // nearest Window and reading OpenEntryCommand from its DataContext. Without the
            // RelativeSource, the path would resolve against the item.
            button.Bind(Button.CommandProperty, new Binding("DataContext.OpenEntryCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(Window)
                }
            });
            // An empty-path binding passes the item itself as the command parameter.
            button.Bind(Button.CommandParameterProperty, new Binding());

            var content = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto")
            };

            var texts = new StackPanel();

            var title = new TextBlock
            {
                FontWeight = FontWeight.SemiBold
            };
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            texts.Children.Add(title);

            var subtitle = new TextBlock
            {
                FontSize = 12,
                Opacity = 0.7,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
            texts.Children.Add(subtitle);

            content.Children.Add(texts);

            var detail = new TextBlock
            {
                FontSize = 12,
                Opacity = 0.7,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0)
            };
            Grid.SetColumn(detail, 1);
            detail.Bind(TextBlock.TextProperty, new Binding("Detail"));
            content.Children.Add(detail);

            button.Content = content;
            return button;
        }
    }
}
