/*
 * Code-behind whose constructor only loads the floor heating view's Avalonia markup.
 */
using Avalonia.Controls;

namespace ZenriZo.App.Views;

public partial class FloorHeatingView : UserControl
{
    public FloorHeatingView() => InitializeComponent();
}
