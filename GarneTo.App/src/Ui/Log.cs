using System.Diagnostics;

namespace GarneTo.App.Ui;

/// <summary>What the dock shrugs off but someone may want to know, such as an unreadable wallpaper.</summary>
internal static class Log
{
    public static void Info(string message) => Trace.WriteLine($"{DateTime.Now:HH:mm:ss} GarneTo: {message}");
}
