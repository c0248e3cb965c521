using Avalonia;
using Avalonia.Headless;
using PkUtils.UI.Themes;

[assembly: AvaloniaTestApplication(typeof(ZenriZo.Tests.TestApp))]

namespace ZenriZo.Tests;

/// <summary>The headless Avalonia application the UI tests run in, with the program's theme.</summary>
public sealed class TestApp : Application
{
    public override void Initialize() => Styles.Add(new DesktopTheme());

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}

/// <summary>AppLog is one logger for the whole process, so the tests that start and stop it run alone.</summary>
[Xunit.CollectionDefinition("AppLog", DisableParallelization = true)]
public sealed class AppLogCollection;
