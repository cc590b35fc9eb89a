/*
 * Checks FolderWatch, which lists the newest files of a folder that a callback supplies and counts
 * the files that arrived after the watch was created, until MarkSeen resets that count. The tests
 * build real temporary folders, set write times by hand and delete the folder at the end.
 */
using GarneTo.App.Widgets;

namespace GarneTo.Core.Tests;

public class FolderWatchTests
{
    [Fact]
    public void Latest_lists_the_newest_visible_files_and_counts_what_arrived_since_the_watch()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var old = Path.Combine(folder, "old.txt");
        File.WriteAllText(old, "");
        // Backdated by a day so the file is older than the watch and never counts as new.
        File.SetLastWriteTime(old, DateTime.Now.AddDays(-1));
        var watch = new FolderWatch(() => folder, "*");

        var now = DateTime.Now;
        // Fourteen files dated one to fourteen seconds ahead, yet the test expects only the newest
        // twelve back from Latest(20) and a NewCount of twelve.
        for (var i = 0; i < 14; i++)
        {
            var file = Path.Combine(folder, $"new{i:00}.png");
            File.WriteAllText(file, "");
            File.SetLastWriteTime(file, now.AddSeconds(i + 1));
        }
        // These names get the latest time of all, yet none may appear in the list.
        foreach (var skipped in new[] { ".hidden", "film.crdownload", "big.part", "x.tmp", "desktop.ini" })
        {
            File.WriteAllText(Path.Combine(folder, skipped), "");
            File.SetLastWriteTime(Path.Combine(folder, skipped), now.AddMinutes(1));
        }

        var latest = watch.Latest(20);
        Assert.Equal(Enumerable.Range(2, 12).Reverse().Select(i => Path.Combine(folder, $"new{i:00}.png")), latest);
        Assert.Equal(12, watch.NewCount);
        // A smaller limit returns a prefix of the same newest-first order.
        Assert.Equal(latest.Take(2), watch.Latest(2));
        watch.MarkSeen();
        Assert.Equal(0, watch.NewCount);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void A_missing_folder_gives_an_empty_list()
    {
        var watch = new FolderWatch(() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), "*");
        Assert.Empty(watch.Latest(5));
        Assert.Equal(0, watch.NewCount);
    }
}
