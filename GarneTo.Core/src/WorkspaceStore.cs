using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarneTo.Core;

/// <summary>One JSON file; writes go through a temp file and a rename so a crash mid-save leaves the previous file intact.</summary>
public sealed class WorkspaceStore
{
    /// <summary>
    /// Camel-case names and enums written as camel-case strings; a file written with other options
    /// would not read back the same. Public, so the App's preferences file is read the same way.
    /// </summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
    };

    public WorkspaceStore(string path) { Path = path; }

    public string Path { get; }

    /// <summary>
    /// A missing file, a null result or a set with no workspaces all end in a freshly saved
    /// default.
    /// </summary>
    public WorkspaceSet LoadOrCreate()
    {
        try
        {
            // Returning only sets with at least one workspace keeps Active's Workspaces[0]
            // fallback from failing.
            if (File.Exists(Path) &&
                JsonSerializer.Deserialize<WorkspaceSet>(File.ReadAllText(Path), Options) is { Workspaces.Count: > 0 } set)
                return set;
        }
        catch (JsonException)
        {
            // Keep the unreadable file for diagnostics rather than overwriting it with a default.
            File.Copy(Path, Path + ".broken", overwrite: true);
        }

        var fresh = WorkspaceSet.CreateDefault();
        Save(fresh);
        return fresh;
    }

    public void Save(WorkspaceSet set)
    {
        // Path must include a directory part; GetDirectoryName is assumed non-null here.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
        var temp = Path + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(set, Options));
        // The move replaces the target in one step, so readers see either the old or the new file,
        // never a half-written one.
        File.Move(temp, Path, overwrite: true);
    }
}
