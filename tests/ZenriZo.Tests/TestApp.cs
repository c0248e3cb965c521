using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(ZenriZo.Tests.TestApp))]

namespace ZenriZo.Tests;

/// <summary>The headless Avalonia application the UI tests run in.</summary>
public sealed class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
