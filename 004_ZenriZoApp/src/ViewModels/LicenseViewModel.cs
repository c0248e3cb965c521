using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PkUtils.Platform.Licensing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Licence handling, in one place: activating a key online or through a request file,
/// renewing, and telling the user where the licence stands.
/// </summary>
public sealed partial class LicenseViewModel : ObservableObject
{
    private readonly LicenseKeeper boz;
    private readonly IShell bpa;

    [ObservableProperty]
    public partial string KeyText { get; set; }

    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    [ObservableProperty]
    public partial string? Error { get; private set; }

    public LicenseViewModel(LicenseKeeper keeper, IShell shell)
    {
        boz = keeper;
        bpa = shell;
        KeyText = "";
    }

    public event EventHandler? Licensed;

    /// <summary>
    /// Only Licensed counts as licensed; Expired still falls under CanRenew instead.
    /// </summary>
    public bool IsLicensed => boz.Status is LicenseStatus.Licensed;

    public bool IsCheckOverdue => boz.Status is LicenseStatus.Expired;

    public bool CanRenew => boz.Status is LicenseStatus.Expired or LicenseStatus.NotCovered;

    /// <summary>
    /// The Licensed and NotCovered arms need a token; without one they drop to the default text. Absent
    /// maps to the invalid text, so the default covers every other status.
    /// </summary>
    public string StatusText => boz.Status switch
    {
        LicenseStatus.Licensed when boz.Token is { } token => string.Format(CultureInfo.CurrentCulture, Strings.LicenseValid, Masked(token.Key), token.UpdatesUntil.ToString("d", CultureInfo.CurrentCulture)),
        LicenseStatus.Expired => string.Format(CultureInfo.CurrentCulture, Strings.LicenseOverdue, 30),
        LicenseStatus.OtherComputer => Strings.LicenseOtherComputer,
        LicenseStatus.NotCovered when boz.Token is { } older => string.Format(CultureInfo.CurrentCulture, Strings.LicenseReleaseNotCovered, ProductIdentity.ReleasedAt.ToString("d", CultureInfo.CurrentCulture), older.UpdatesUntil.ToString("d", CultureInfo.CurrentCulture)),
        LicenseStatus.Invalid or LicenseStatus.Absent => Strings.LicenseInvalid,
        _ => Strings.LicenseMissing,
    };

    [RelayCommand]
    private async Task Activate()
    {
        // Checked before going busy, so a blank key or an undistinguishable machine never reaches
        // the server.
        if (KeyProblem() is { } problem)
        {
            Error = problem;
            return;
        }

        IsBusy = true;
        Error = null;
        try
        {
            boz.Keep(await boz.Client.Activate(LicenseClient.RequestFor("zenrizo", KeyText, boz.Machine)));
            // Reached only when Activate returns; other exceptions bypass the catch and still
            // clear IsBusy in finally.
            Refresh();
        }
        catch (ActivationException failure)
        {
            AppLog.Warning(failure, "Licence activation failed: {Error}", failure.Error);
            Error = MessageFor(failure.Error);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task Renew()
    {
        IsBusy = true;
        try
        {
            // Asked for by hand, so checked even when not yet due.
            await boz.RenewIfDue(force: true);
            // A forced renewal that leaves the status Expired is reported as a connection problem.
            Error = boz.Status is LicenseStatus.Expired ? Strings.LicenseNoConnection : null;
            Refresh();
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task SaveRequest()
    {
        // A request file needs the same key and machine checks as online activation, since it
        // carries the same request.
        if (KeyProblem() is { } problem)
        {
            Error = problem;
            return;
        }
        var path = await bpa.PickLicenseRequestToSave();
        if (path is null)
            return;

        await File.WriteAllTextAsync(path, LicenseClient.RequestFile(LicenseClient.RequestFor("zenrizo", KeyText, boz.Machine)));
        await bpa.ShowInfo(Strings.LicenseRequestSaved);
    }

    [RelayCommand]
    private async Task ImportLicense()
    {
        var path = await bpa.PickLicenseFileToOpen();
        if (path is null)
            return;

        try
        {
            boz.Keep(boz.Client.Import(await File.ReadAllTextAsync(path)));
            // An import that parses but yields a non-Licensed status shows that status as the error.
            Error = boz.Status is LicenseStatus.Licensed ? null : StatusText;
            Refresh();
        }
        catch (ActivationException failure)
        {
            AppLog.Warning(failure, "Offline licence import failed: {Error}", failure.Error);
            Error = Strings.LicenseBadFile;
        }
    }

    private string? KeyProblem()
    {
        if (string.IsNullOrWhiteSpace(KeyText))
            return Strings.LicenseEnterKey;
        // Without a machine identity that tells computers apart, a licence cannot be bound to this
        // one.
        return !boz.Machine.CanTellApart ? Strings.LicenseUnknownComputer : null;
    }

    /// <summary>
    /// Shows only the last four characters: a 10-character key becomes six dots and its tail. Keys
    /// of four or fewer characters are shown whole.
    /// </summary>
    private static string Masked(string key) => key.Length > 4 ? new string('•', key.Length - 4) + key[^4..] : key;

    private static string MessageFor(ActivationError error) => error switch
    {
        ActivationError.UnknownKey => Strings.LicenseUnknownKey,
        ActivationError.UsedElsewhere => Strings.LicenseUsedElsewhere,
        ActivationError.Revoked => Strings.LicenseRevoked,
        ActivationError.UnknownComputer => Strings.LicenseUnknownComputer,
        ActivationError.InvalidResponse => Strings.LicenseBadFile,
        _ => Strings.LicenseNoConnection,
    };

    private void Refresh()
    {
        OnPropertyChanged(nameof(IsLicensed));
        OnPropertyChanged(nameof(IsCheckOverdue));
        OnPropertyChanged(nameof(CanRenew));
        OnPropertyChanged(nameof(StatusText));

        // Licensed fires on every refresh while the status is Ok, not only on the first change to
        // it.
        if (IsLicensed)
            Licensed?.Invoke(this, System.EventArgs.Empty);
    }
}
