/*
 * Code-behind whose constructor only loads the floor zones view's Avalonia markup.
 */
using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class FloorZonesView : UserControl
{
    public FloorZonesView() => InitializeComponent();
}
