using System.IO;
using System.Windows.Media.Imaging;
using GarneTo.App.Ui;
using GarneTo.Core.Icons;

namespace GarneTo.App.Icons;

/// <summary>
/// The user's own icons: PNGs in the data folder's <c>icons</c> folder, each named
/// <see cref="AppIdentity.StudioFileName"/> of its target. One wins over anything the shell has.
/// </summary>
internal sealed class IconOverrides(string folder)
{
    public static IconOverrides Shared { get; } = new(Path.Combine(App.DataFolder, "icons"));

    readonly Dictionary<string, BitmapSource?> _loaded = [];

    /// <summary>The user's icon for a target, loaded once and frozen; null when there is none.</summary>
    public BitmapSource? Image(string target)
    {
        var file = Path.Combine(folder, AppIdentity.StudioFileName(target));
        if (_loaded.TryGetValue(file, out var image)) return image;
        // A missing file is not remembered, so an icon added while the dock runs is found.
        if (!File.Exists(file)) return null;
        try
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(file);
            bitmap.EndInit();
            bitmap.Freeze();
            image = bitmap;
        }
        catch (Exception e) when (e is IOException or NotSupportedException or UnauthorizedAccessException)
        {
            Log.Info("icon override: " + e.Message);
        }
        // An unreadable file is remembered as none, rather than read again on every redraw.
        return _loaded[file] = image;
    }
}
