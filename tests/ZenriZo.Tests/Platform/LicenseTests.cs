/*
 * Checks the licence as the program meets it when no licence service can be reached. The start
 * check fails without writing a licence, and a licence file whose signature does not verify is
 * marked invalid and refused on import. Each test works under its own temporary AppPaths root,
 * which Dispose removes.
 */
using System.Text;
using Avalonia.Headless.XUnit;
using PkUtils.Platform.Licensing;
using ZenriZo.App.Resources;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;
using Xunit;

namespace ZenriZo.Tests.Platform;

/// <summary>The licence check as a user meets it: the licence service cannot be had, so nothing passes.</summary>
public sealed class LicenseTests : IDisposable
{
    private readonly AppPaths paths = new(Directory.CreateTempSubdirectory("zenrizo-licence-").FullName);

    public void Dispose() => Directory.Delete(paths.Root, recursive: true);

    [AvaloniaFact]
    public async Task WithoutALicenceTheStartCheckFailsOnceTheServerRefusesActivation()
    {
        var keeper = LicenseKeeper.ForThisComputer(paths);
        Assert.Equal(LicenseStatus.Absent, keeper.Status);
        var (shell, record) = ShellStandIn.Create();

        Assert.False(await new MainWindowViewModel(shell, paths).EnsureLicensed());

        // A computer without an id is stopped before the server is asked.
        Assert.Equal(keeper.Machine.CanTellApart ? Strings.LicenseNoConnection : Strings.LicenseUnknownComputer,
            record.LicenseError);
        // A failed check writes no licence file.
        Assert.False(File.Exists(paths.License));
    }

    [Fact]
    public void ALicenceFileWithABadSignatureIsUntrusted()
    {
        // The token is a base64-encoded JSON licence body. The signature placed beside it was not
        // made for that token.
        var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(
            """{"product":"zenrizo","key":"ZRZ-0000","machine":"","validUntil":"2099-01-01T00:00:00Z","updatesUntil":"2099-01-01T00:00:00Z"}"""));
        var forged = $$"""{"token":"{{token}}","signature":"{{Convert.ToBase64String(new byte[64])}}"}""";
        Directory.CreateDirectory(paths.Root);
        File.WriteAllText(paths.License, forged);
        var keeper = LicenseKeeper.ForThisComputer(paths);

        Assert.Equal(LicenseStatus.Invalid, keeper.Status);
        Assert.Null(keeper.Token);
        // Importing the same text through the client throws with InvalidResponse instead of
        // accepting it.
        Assert.Equal(ActivationError.InvalidResponse, Assert.Throws<ActivationException>(() => keeper.Client.Import(forged)).Error);
    }
}
