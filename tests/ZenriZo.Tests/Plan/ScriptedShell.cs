using System.Reflection;
using ZenriZo.App.Services;

namespace ZenriZo.Tests.Plan;

/// <summary>A window for a view model on its own: each question gets the answer scripted under the
/// asking method's name (none: dismissed), and the errors shown are kept.</summary>
public class ScriptedShell : DispatchProxy
{
    public Dictionary<string, object?> Answers { get; } = [];
    public List<string> Errors { get; } = [];

    public static (IShell Shell, ScriptedShell Script) Create()
    {
        var shell = Create<IShell, ScriptedShell>();
        return (shell, (ScriptedShell)(object)shell);
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        if (method!.Name == nameof(IShell.ShowError)) Errors.Add((string)args![0]!);
        var returns = method.ReturnType;
        if (returns == typeof(Task)) return Task.CompletedTask;
        if (returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(returns.GetGenericArguments()[0])
                .Invoke(null, [Answers.GetValueOrDefault(method.Name)]);
        return returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
    }
}
