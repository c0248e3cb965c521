using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace ZenriZo.App.Controls;

public partial class RenovationControlPanel : UserControl
{
	private static Control BuildSummaryTemplate()
	{
		var panel = new StackPanel
		{
			Spacing = 3,
			Margin = new Thickness(0, 4, 0, 4)
		};

		var header = new TextBlock
		{
			FontWeight = FontWeight.SemiBold,
			TextWrapping = TextWrapping.Wrap
		};
		header.Bind(TextBlock.TextProperty, new Binding("HeaderText"));
		panel.Children.Add(header);

		var summary = new TextBlock
		{
			TextWrapping = TextWrapping.Wrap
		};
		summary.Bind(TextBlock.TextProperty, new Binding("SummaryText"));
		summary.Classes.Add("muted");
		panel.Children.Add(summary);

		return panel;
	}

	/// <summary>
	/// Text takes a fixed 240-pixel column; the bar gets the rest.
	/// </summary>
	private static Control BuildSliderRowTemplate()
	{
		var grid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitions("240,*"),
			Margin = new Thickness(0, 3, 0, 3)
		};

		var textPanel = new StackPanel();
		grid.Children.Add(textPanel);

		var header = new TextBlock
		{
			TextWrapping = TextWrapping.Wrap
		};
		header.Bind(TextBlock.TextProperty, new Binding("Name"));
		textPanel.Children.Add(header);

		var summary = new TextBlock
		{
			FontSize = 11
		};
		summary.Bind(TextBlock.TextProperty, new Binding("Dates"));
		summary.Classes.Add("muted");
		textPanel.Children.Add(summary);

		// Left alignment keeps the bar at its bound widths instead of stretching across the
		// column.
		var sliderPanel = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			VerticalAlignment = VerticalAlignment.Center,
			HorizontalAlignment = HorizontalAlignment.Left
		};
		Grid.SetColumn(sliderPanel, 1);
		sliderPanel.Bind(Layoutable.MarginProperty, new Binding("Offset"));
		grid.Children.Add(sliderPanel);

		var track = new Border
		{
			Height = 18
		};
		track.Bind(Layoutable.WidthProperty, new Binding("WorkWidth"));
		// The brush comes from a resource observable rather than a one-off lookup, so the bar
		// picks up a new brush when that resource changes.
		track.Bind(Border.BackgroundProperty, track.GetResourceObservable("UiPartBorderBrush"));
		sliderPanel.Children.Add(track);

		// The thumb follows the track with no gap, so the track's width sets where the marker
		// starts.
		var thumb = new Border
		{
			Height = 18
		};
		thumb.Bind(Layoutable.WidthProperty, new Binding("PauseWidth"));
		thumb.Bind(Border.BackgroundProperty, thumb.GetResourceObservable("UiSoftBrush"));
		sliderPanel.Children.Add(thumb);

		return grid;
	}
}
