/*
 * Builds two row visuals as plain control trees, binding every text, width and margin by property
 * name so each instance reads from whatever row object becomes its DataContext. The Gantt row puts
 * names and dates in a fixed 240-pixel column and draws the bars to their right.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace ZenriZo.App.Controls;

public partial class RenovationControlPanel : UserControl
{
	/// <summary>
	/// Both text blocks wrap, so long header or summary text makes the row taller instead of being
	/// cut off.
	/// </summary>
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

	private static Control BuildGanttRowTemplate()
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

		var barPanel = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			VerticalAlignment = VerticalAlignment.Center,
			HorizontalAlignment = HorizontalAlignment.Left
		};
		// Column 1 gets all the width left after the 240-pixel text column; because the stack is
		// left-aligned, the bound Offset margin moves both bars right together.
		Grid.SetColumn(barPanel, 1);
		barPanel.Bind(Layoutable.MarginProperty, new Binding("Offset"));
		grid.Children.Add(barPanel);

		var workBar = new Border
		{
			Height = 18
		};
		workBar.Bind(Layoutable.WidthProperty, new Binding("WorkWidth"));
		// The brush comes from a resource observable, so the bar's color follows resource changes,
		// such as a theme switch, instead of staying fixed.
		workBar.Bind(Border.BackgroundProperty, workBar.GetResourceObservable("UiPartBorderBrush"));
		barPanel.Children.Add(workBar);

		// The pause bar follows the work bar with no gap, so the work bar's width sets where the
		// marker starts.
		var pauseBar = new Border
		{
			Height = 18
		};
		pauseBar.Bind(Layoutable.WidthProperty, new Binding("PauseWidth"));
		pauseBar.Bind(Border.BackgroundProperty, pauseBar.GetResourceObservable("UiSoftBrush"));
		barPanel.Children.Add(pauseBar);

		return grid;
	}
}
