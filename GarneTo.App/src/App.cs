using System.IO;
using System.Windows;
using GarneTo.App.Dock;
using GarneTo.App.Icons;
using GarneTo.Core;

namespace GarneTo.App;

/// <summary>
/// The program. Its preferences and workspaces live in <see cref="DataFolder"/>; it is the host
/// every window reaches the dock and the settings through.
/// </summary>
internal sealed class App : Application
{
    /// <summary><c>%APPDATA%\GarneTo</c>: preferences.json, workspaces.json and the user's icons.</summary>
    public static string DataFolder { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarneTo");

    public static new App Current => (App)Application.Current;

    public Preferences Settings { get; } = Preferences.Load(Path.Combine(DataFolder, "preferences.json"));
    public DockView Dock { get; }

    App()
    {
        // The dock is a window, so it is made once the application exists.
        Dock = new DockView(this, new WorkspaceStore(Path.Combine(DataFolder, "workspaces.json")));
        // The hidden preview strip is a window too; only the dock's going ends the program.
        ShutdownMode = ShutdownMode.OnMainWindowClose;
    }

    [STAThread]
    static void Main()
    {
        var app = new App();
        // Listing every installed app takes a while; icons come from the shell one by one until then.
        // The shell's items want a COM apartment, which a thread of its own can be given.
        var catalog = new Thread(AppCatalog.Load) { IsBackground = true };
        catalog.SetApartmentState(ApartmentState.STA);
        catalog.Start();
        app.Run(app.Dock);
    }
}
