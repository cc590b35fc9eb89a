/*
 * Caches the newest matching files of a folder and counts those written after the last MarkSeen
 * call. Latest rescans only when five seconds have passed since the previous scan, and otherwise
 * returns the cached list. The path is read from the delegate on every scan, so it can change
 * between calls.
 */
using System.IO;

namespace GarneTo.App.Widgets;

/// <summary>Rescans a folder at most every few seconds so the widget stays cheap.</summary>
internal sealed class FolderWatch
{
    readonly Func<string> _folder;
    readonly string _pattern;
    List<string> _files = new();
    DateTime _at;
    DateTime _seen;

    public FolderWatch(Func<string> folder, string pattern)
    {
        _folder = folder;
        _pattern = pattern;
        _seen = DateTime.Now;
    }

    public string Path => _folder();
    /// <summary>Files that arrived since the widget was last viewed.</summary>
    public int NewCount { get; private set; }

    public void MarkSeen()
    {
        _seen = DateTime.Now;
        NewCount = 0;
    }

    public List<string> Latest(int count)
    {
        // _at starts at its default value, so the first call always scans.
        if ((DateTime.Now - _at).TotalSeconds >= 5)
        {
            _at = DateTime.Now;
            try
            {
                var info = new DirectoryInfo(Path);
                var recent = !info.Exists ? new List<FileInfo>()
                    : info.EnumerateFiles(_pattern)
                        .Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)
                                    && f.Extension is not (".crdownload" or ".tmp" or ".part"))
                        .Where(f => f.Name != "desktop.ini")
                        .OrderByDescending(f => f.LastWriteTime)
                        .Take(12).ToList();
                _files = recent.Select(f => f.FullName).ToList();
                // NewCount only counts among the 12 kept files, so it never exceeds 12.
                NewCount = recent.Count(f => f.LastWriteTime > _seen);
            }
            catch (Exception) { _files = new List<string>(); }
        }
        return _files.Take(count).ToList();
    }
}
