// A stand-in for ACadSharp's reader notifications, written for this project: only what CadImport calls.
namespace ACadSharp.IO;

public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);

public sealed class NotificationEventArgs(string message) : EventArgs
{
    public string Message { get; } = message;
}
