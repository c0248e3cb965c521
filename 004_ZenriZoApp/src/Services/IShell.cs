using ZenriZo.App.ViewModels;

namespace ZenriZo.App.Services;

/// <summary>Everything the ViewModels need from the window they run in: the
/// file dialogs and the few questions the program asks. Behind an
/// interface so the view models hold no reference to Avalonia — they are
/// testable without a UI thread.</summary>
public interface IShell
{
    /// <summary>The first planning file to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickProjectToOpen();

    /// <summary>Where to save the plan; <c>null</c> if cancelled.</summary>
    Task<string?> PickProjectToSave(string suggestedName);

    /// <summary>A Remplanner plan to import; <c>null</c> if cancelled.</summary>
    Task<string?> PickPlanToImport();

    /// <summary>"The plan has unsaved changes" — answered by the user.</summary>
    Task<SaveDecision> AskSaveChanges(string documentName);

    /// <summary>Whether to take the work the program kept:
    /// <c>true</c> restores it, <c>false</c> discards it.</summary>
    Task<bool> AskRestore(DateTime savedAt);

    /// <summary>Tells the user a file could not be opened or saved.</summary>
    Task ShowError(string message);

    /// <summary>Asks a contour for a room — by the walls' lengths,
    /// their vertices, or with the last corner's angle. <c>null</c> if the
    /// dialog was closed.</summary>
    Task<RoomRequest?> AskRoom();

    /// <summary>A picture to place (PNG, JPEG); <c>null</c> if cancelled.</summary>
    Task<string?> PickImage();

    /// <summary>One line of text — the name of a saved view; <c>null</c>
    /// if cancelled.</summary>
    Task<string?> AskText(string title, string question);

    /// <summary>The price list to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickPriceListToOpen();

    /// <summary>Where to save the price list; <c>null</c> if cancelled.</summary>
    Task<string?> PickPriceListToSave(string suggestedName);

    /// <summary>Tells the user something worth knowing.</summary>
    Task ShowInfo(string message);

    /// <summary>Where to save a PDF; <c>null</c> if cancelled.</summary>
    Task<string?> PickPdfToSave(string suggestedName);

    /// <summary>Where to save a PNG picture; <c>null</c> if cancelled.</summary>
    Task<string?> PickPngToSave(string suggestedName);

    /// <summary>Where to save a workbook; <c>null</c> if cancelled.</summary>
    Task<string?> PickWorkbookToSave(string suggestedName);

    /// <summary>The album of the plan's rooms.</summary>
    Task ShowAlbum(AlbumViewModel album);
    /// <summary>
    /// Shows the project card built by the caller. The returned task tells the caller when the
    /// card's work is done.
    /// </summary>
    Task ShowProjectCard(ProjectCardViewModel card);
    /// <summary>
    /// Shows the program's about screen. It takes no view model, so nothing comes back to the
    /// caller.
    /// </summary>
    Task ShowAbout();

    /// <summary>An ordinary question with a yes or no answer.</summary>
    Task<bool> AskYesNo(string title, string question);

    /// <summary>The licence screen.</summary>
    Task ShowLicense(LicenseViewModel license);

    /// <summary>Where to save the request for a licence; <c>null</c> if
    /// cancelled.</summary>
    Task<string?> PickLicenseRequestToSave();

    /// <summary>The licence the seller sent, to add to this computer;
    /// <c>null</c> if cancelled.</summary>
    Task<string?> PickLicenseFileToOpen();

    /// <summary>Starts the programme again — after its renewal.</summary>
    void Restart(string executable);

    /// <summary>
    /// Shows a problem report. The report and its support details come in its view model, which the
    /// screen fills and acts on.
    /// </summary>
    Task ShowProblemReport(ProblemReportViewModel report);

    /// <summary>A place to save the plan for a report; <c>null</c> if cancelled.</summary>
    Task<string?> PickReportToSave();

    /// <summary>Copy support information to the system clipboard.</summary>
    Task CopyText(string text);

    /// <summary>Open the official support route in the system browser.</summary>
    void OpenLink(Uri address);

    /// <summary>Show a file in the system file explorer.</summary>
    void OpenFolder(string path);

    /// <summary>A DWG/DXF file to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickCadToOpen() => Task.FromResult<string?>(null);

    /// <summary>Where to save the plan as DXF; <c>null</c> if cancelled.</summary>
    Task<string?> PickDxfToSave(string suggestedName) => Task.FromResult<string?>(null);

    /// <summary>Where to save the rooms table as CSV; <c>null</c> if cancelled.</summary>
    Task<string?> PickCsvToSave(string suggestedName) => Task.FromResult<string?>(null);

    /// <summary>A template to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickTemplateToOpen() => Task.FromResult<string?>(null);

    /// <summary>A settings transfer to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickSettingsToOpen() => Task.FromResult<string?>(null);

    /// <summary>Where to save a settings transfer; <c>null</c> if cancelled.</summary>
    Task<string?> PickSettingsToSave() => Task.FromResult<string?>(null);

    /// <summary>A palette to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickPaletteToOpen() => Task.FromResult<string?>(null);

    /// <summary>Where to save a palette; <c>null</c> if cancelled.</summary>
    Task<string?> PickPaletteToSave() => Task.FromResult<string?>(null);

    /// <summary>The preferences screen.</summary>
    Task ShowPreferences(PreferencesViewModel preferences) => Task.CompletedTask;

    /// <summary>A fixture catalogue to open; <c>null</c> if cancelled.</summary>
    Task<string?> PickFixtureCatalogToOpen() => Task.FromResult<string?>(null);

    /// <summary>Where to save a fixture catalogue; <c>null</c> if cancelled.</summary>
    Task<string?> PickFixtureCatalogToSave() => Task.FromResult<string?>(null);
}
