using System.IO;
using System.Text.Json;
using GarneTo.App.Ui;
using GarneTo.Core;

namespace GarneTo.App;

/// <summary>The user's preferences, read from preferences.json in the same form as the workspaces file.</summary>
internal sealed class Preferences
{
    public DockStyle Dock { get; set; } = new();

    /// <summary>The saved preferences; the defaults when the file is missing or unreadable.</summary>
    public static Preferences Load(string path)
    {
        try
        {
            return JsonSerializer.Deserialize<Preferences>(File.ReadAllText(path), WorkspaceStore.Options) ?? new();
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            Log.Info("preferences: " + e.Message);
            return new();
        }
    }
}
