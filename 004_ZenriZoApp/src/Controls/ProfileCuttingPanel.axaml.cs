using Avalonia.Controls;
using Avalonia.Interactivity;

namespace ZenriZo.App.Controls;

/// <summary>
/// Panel für gespeicherte Zuschnitt-Profile.
///
/// Enthält die Profil-Auswahl (ComboBox + Zusammenfassung), die Eingabefelder
/// für Schnittfuge, Quelle und Details sowie die Buttons zum Anwenden und
/// Entfernen des Profils, gefolgt von einer Fehler- und einer Statuszeile.
/// Die gesamte Bindung steht in `ProfileCuttingPanel.axaml`; die Code-Behind-
/// Datei enthält keine Logik.
/// </summary>
public partial class ProfileCuttingPanel : UserControl
{
    public ProfileCuttingPanel()
    {
        // Loads the markup, whose bindings all expect a ProfileCuttingViewModel as data context;
        // without this call the panel stays empty.
        InitializeComponent();
    }
}
