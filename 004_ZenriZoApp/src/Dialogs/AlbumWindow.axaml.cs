using Avalonia.Controls;
using Avalonia.Interactivity;

namespace ZenriZo.App.Dialogs;

/// <summary>Modal window catalog PDF: info and live snapshot on the right.</summary>
public partial class AlbumWindow : Window
{
    /// <summary>
    /// Data context must be an AlbumViewModel; compiled bindings in the XAML assume that type.
    /// </summary>
    public AlbumWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Close button is also IsCancel, so Escape closes the window without saving.
    /// </summary>
    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
