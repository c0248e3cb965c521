/*
 * Forwards Avalonia's own log events of Warning level or higher into AppLog, flattening the area,
 * source type name, template and values into one message.
 */
using Avalonia.Logging;

namespace ZenriZo.App.Services;

public sealed class AvaloniaLogSink : ILogSink
{
    public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning;

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
        Log(level, area, source, messageTemplate, Array.Empty<object?>());

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
    {
        if (!IsEnabled(level, area)) return;

        var message = $"Avalonia {area} ({source?.GetType().Name ?? "none"}): {messageTemplate}; values: {string.Join("; ", propertyValues.Select(value => value?.ToString()))}";
        // Wrapping the message in an exception lets it use AppLog's exception overloads; Error and
        // above go to Error, the rest to Warning.
        if (level >= LogEventLevel.Error) AppLog.Error(new InvalidOperationException(message), "Avalonia error");
        else AppLog.Warning(new InvalidOperationException(message), "Avalonia warning");
    }
}
