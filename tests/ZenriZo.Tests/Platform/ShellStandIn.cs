using System.Reflection;
using ZenriZo.App.Services;
using ZenriZo.App.ViewModels;

namespace ZenriZo.Tests.Platform;

/// <summary>A window for the view models: every question is dismissed, and the licence screen is
/// met as a user meets it — a key typed in and Activate pressed.</summary>
public class ShellStandIn : DispatchProxy
{
    /// <summary>What the licence screen said after the activation attempt.</summary>
    public string? LicenseError { get; private set; }

    public static (IShell Shell, ShellStandIn Record) Create()
    {
        var shell = Create<IShell, ShellStandIn>();
        return (shell, (ShellStandIn)(object)shell);
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        if (method!.Name == nameof(IShell.ShowLicense)) return Activate((LicenseViewModel)args![0]!);
        var returns = method.ReturnType;
        if (returns == typeof(Task)) return Task.CompletedTask;
        if (returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(returns.GetGenericArguments()[0]).Invoke(null, [null]);
        return returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
    }

    private async Task Activate(LicenseViewModel license)
    {
        license.KeyText = "ZRZ-0000-0000-0000";
        await license.ActivateCommand.ExecuteAsync(null);
        LicenseError = license.Error;
    }
}
