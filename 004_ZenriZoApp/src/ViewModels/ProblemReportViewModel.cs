/*
 * Holds the text of a problem report, with a heading that depends on whether it follows a crash,
 * and offers commands that save it to a user-chosen file, copy it, or open the support link
 * through the shell. Notice reports the last successful save or copy.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.Domain.Checks;

namespace ZenriZo.App.ViewModels;

public sealed partial class ProblemReportViewModel : ObservableObject {
    private readonly bool afterCrash;
    private readonly IShell shell;

    public ProblemReportViewModel(string text, bool afterCrash, IShell shell) {
        this.afterCrash = afterCrash;
        this.shell = shell;
        Text = text;
    }

    public string Text { get; }
    public string Heading => afterCrash ? Strings.ReportAfterCrash : Strings.ReportHeading;
    [ObservableProperty] public partial string? Notice { get; private set; }

    [RelayCommand]
    private async Task Save() {
        // A null target means no file was chosen, and the command then does nothing.
        string? target = await shell.PickReportToSave();
        if (target is not null) {
            try {
                await File.WriteAllTextAsync(target, Text);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) {
                AppLog.Warning(exception, "Cannot save problem report");
                await shell.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SaveFailed, exception.Message));
                return;
            }
            // Set only after the write completes, so a failed write shows no notice.
            Notice = Strings.ReportSaved;
        }
    }

    [RelayCommand]
    private async Task Copy() {
        await shell.CopyText(Text);
        // Set after the copy completes, so a copy that throws shows no notice.
        Notice = Strings.ReportCopied;
    }

    [RelayCommand]
    private void WriteInMax() => shell.OpenLink(ProductIdentity.Support);

    [RelayCommand]
    private void WriteInTelegram() => shell.OpenLink(ProductIdentity.Support);
}

public sealed record ProblemLine(Problem Problem, string Mark, string Message);
