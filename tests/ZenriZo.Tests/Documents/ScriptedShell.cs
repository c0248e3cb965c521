using System.Reflection;
using ZenriZo.App.Services;

namespace ZenriZo.Tests.Documents;

/// <summary>The window as the view models meet it: each question gets the answer the test set for
/// it (by the IShell method's name; a Func is asked each time), every other one its default, and
/// every call is recorded with its arguments.</summary>
public class ScriptedShell : DispatchProxy
{
    public Dictionary<string, object?> Answers { get; } = [];

    public List<(string Name, object?[] Args)> Calls { get; } = [];

    public static (IShell Shell, ScriptedShell Script) Create()
    {
        var shell = Create<IShell, ScriptedShell>();
        return (shell, (ScriptedShell)(object)shell);
    }

    /// <summary>The arguments of the last call of <paramref name="name"/>.</summary>
    public object?[] Last(string name) => Calls.Last(call => call.Name == name).Args;

    public IEnumerable<object?> All(string name) => Calls.Where(call => call.Name == name).Select(call => call.Args[0]);

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        Calls.Add((method!.Name, args ?? []));
        var answer = Answers.GetValueOrDefault(method.Name);
        if (answer is Func<object?> ask) answer = ask();
        var returns = method.ReturnType;
        if (returns == typeof(Task)) return Task.CompletedTask;
        if (returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var type = returns.GetGenericArguments()[0];
            answer ??= type.IsValueType ? Activator.CreateInstance(type) : null;
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type).Invoke(null, [answer]);
        }
        return null;
    }
}
