using System.IO;

namespace GarneTo.Core.Icons;

/// <summary>
/// Derives the concept keys under which an app's icon is looked up, from its
/// target, its display name and its description, widened by the curated
/// <see cref="Concepts"/> map of well-known apps.
/// </summary>
public static class AppIdentity
{
    /// <summary>
    /// Checked before the generic "shell:" branch because it shares that prefix; the order of the
    /// two tests matters.
    /// </summary>
    const string AppsFolder = "shell:AppsFolder\\";

    /// <summary>
    /// The identity grouping uses for a running app: the target, trimmed and
    /// lower-cased. Pure string work, sync: a move never awaits.
    /// </summary>
    public static string ChoiceKey(string target) => target.Trim().ToLowerInvariant();

    /// <summary>
    /// A custom picker asset's stored filename - the ONE naming rule, shared by
    /// the web UI's delete and the native UI's picker/resolver: <see cref="IconPack.Key"/>
    /// + ".png", so the asset is recognized no matter which target produced it.
    /// </summary>
    public static string StudioFileName(string target) => IconPack.Key(target) + ".png";

    /// <summary>
    /// Every concept key this target is known by, most-derived first: the keys of
    /// the target itself, of its AppsFolder entry or file name, of the tile's
    /// <paramref name="displayName"/> and <paramref name="description"/>, then the
    /// concepts those keys map to in <see cref="Concepts"/>. Pure string work,
    /// nothing read.
    /// </summary>
    public static IReadOnlyList<string> Keys(string target, string? displayName = null, string? description = null)
    {
        List<string> bases = [target];
        if (target.StartsWith(AppsFolder, StringComparison.OrdinalIgnoreCase))
        {
            // What follows the AppsFolder prefix: an AUMID with "!", or a classic entry without
            // one.
            var raw = target[AppsFolder.Length..];
            bases.Add(raw);
            // An AUMID's package name is the APP's own (Microsoft.Todos_*,
            // Brave.*): its name - the pack's keyword included - is the concept.
            var bang = raw.Split('!');
            // Split always returns at least one element, so this test always holds; bang[0] is the
            // whole raw text when there is no "!".
            if (bang.Length >= 1)
            {
                var family = bang[0];
                // The "!" test is made on raw, not on the split, because one element alone cannot
                // tell "no bang" from "bang at the end".
                if (raw.Contains('!'))
                {
                    // The package family without its publisher id, and its last
                    // dotted part (Microsoft.Todos => Todos).
                    var member = family.Split('_')[0];
                    bases.Add(member);
                    // LastPart can return "", which is added here and dropped later by the
                    // key-length filter.
                    bases.Add(LastPart(member));
                }
                else
                    // A CLASSIC AppsFolder entry (no "!"): a path gives its file
                    // name, anything else its last dotted part.
                    bases.Add(raw.Contains('\\') || raw.Contains('/')
                        ? Path.GetFileName(raw.Replace('/', '\\').Split('\\')[^1])
                        : LastPart(raw));
            }
        }
        else if (target.StartsWith("shell:", StringComparison.OrdinalIgnoreCase))
            // Any other shell: URI keeps what follows the scheme.
            bases.Add(target["shell:".Length..]);
        else
        {
            // A path or a bare command: its file name.
            bases.Add(Path.GetFileName(target.Replace('/', '\\').Split('\\')[^1]));
        }
        // A null or empty name adds nothing, so only the target feeds the keys when the tile has
        // no label.
        if (displayName is { Length: > 0 })
            bases.Add(displayName);
        if (description is { Length: > 0 })
            bases.Add(description);
        List<string> keys = [];
        // Every base goes through IconPack.Key, so keys match the map's keys, which Build made the
        // same way; a base that keys to "" is dropped, and duplicates keep their first position.
        foreach (var key in bases.Select(IconPack.Key))
                if (key.Length > 0 && !keys.Contains(key))
                    keys.Add(key);
        // Iterates over a snapshot, so aliases appended below are not looked up again: expansion
        // is one level deep, and an alias that is itself a member adds nothing further.
        foreach (var key in keys.ToList())
            if (Concepts.TryGetValue(key, out var more))
                foreach (var alias in more)
                    if (!keys.Contains(alias))
                        keys.Add(alias);
        // Order is target, AppsFolder pieces, display name, description, then aliases in row
        // order, so callers that try keys in turn prefer the most specific one.
        return keys;
    }

    /// <summary>The last dotted part of a name; "" when it is two characters or shorter.</summary>
    static string LastPart(string name)
    {
        // Split always returns at least one part, so [^1] is always valid; a name with no dot
        // gives the whole name.
        var part = name.Split('.')[^1];
        // Very short tails like "UI" or "Wp" are dropped so they do not become keys of their own;
        // "A.Word" gives "Word", "A.Wt" gives "".
        return part.Length <= 2 ? "" : part;
    }

    /// <summary>
    /// Builds the member => concepts map. Each member is keyed by
    /// <see cref="IconPack.Key"/>; the first row naming a member wins, and each
    /// concept list keeps its order.
    /// </summary>
    static Dictionary<string, string[]> Build((string[] Members, string[] Concepts)[] rows)
    {
        var map = new Dictionary<string, string[]>();
        foreach (var (members, concepts) in rows)
        {
            // The concepts are keyed once per row and the same array is shared by all of that
            // row's members; a concept that keys to "" is left out.
            var conceptKeys = concepts.Select(IconPack.Key).Where(k => k.Length > 0).ToArray();
            // TryAdd leaves the earlier row in place when a later row names a member with the same
            // key, so row order decides which concept list a shared name gets.
            foreach (var member in members) map.TryAdd(IconPack.Key(member), conceptKeys);
        }
        return map;
    }

    /// <summary>Curated identities: member name => ordered fallback concepts.</summary>
    internal static readonly Dictionary<string, string[]> Concepts = Build(
    [
        // --- stock apps only a name designs ---
        (["File Explorer", "Explorer", "Explorador de Arquivos", "Microsoft.Windows.Explorer", "This PC", "Este Computador"],
            ["file-explorer", "Finder"]),
        // --- consumer software that names no concept of its own ---
        (["Microsoft Edge", "MSEdge", "Edge", "Brave", "Opera", "Opera GX", "Vivaldi", "Chromium", "Zen Browser", "Floorp"],
            ["browser", "Safari"]),
        (["Chrome", "Google Chrome"], ["browser", "Google Chrome"]),
        (["Firefox", "Mozilla Firefox"], ["Firefox", "globe"]),
        (["Settings", "Configurações", "windows.immersivecontrolpanel", "immersivecontrolpanel"], ["settings", "System Settings"]),
        (["Control Panel", "Painel de Controle"], ["control-panel", "System Settings"]),
        (["Task Manager", "Gerenciador de Tarefas", "Taskmgr"], ["task-manager", "Activity Monitor"]),
        (["Resource Monitor", "Monitor de Recursos", "Perfmon", "Performance Monitor"], ["system-monitor", "Activity Monitor"]),
        (["Terminal", "Windows Terminal", "WindowsTerminal", "wt", "PuTTY"], ["terminal"]),
        (["Command Prompt", "Prompt de Comando", "cmd"], ["command-prompt", "terminal"]),
        (["Windows PowerShell", "PowerShell", "pwsh", "PowerShell 7"], ["powershell", "terminal"]),
        // --- writing ---
        (["Notepad", "Bloco de Notas", "Notepad++"], ["plain-text", "TextEdit"]),
        (["WordPad"], ["writing", "TextEdit"]),
        (["Sticky Notes", "Notas Autoadesivas", "Kurz"], ["notes", "Stickies"]),
        (["OneNote", "Obsidian", "Joplin"], ["notebook", "Notes"]),
        // --- everyday ---
        (["Calculator", "Calculadora"], ["calculator", "Calculator"]),
        (["Calendar", "Calendário"], ["calendar", "Calendar"]),
        (["Clock", "Relógio", "Alarms & Clock", "Alarmes e Relógio"], ["clock", "Clock"]),
        (["Outlook", "Outlook (new)", "Mail", "Email", "Thunderbird", "Mozilla Thunderbird"], ["email", "Mail"]),
        (["Microsoft Store", "Store", "WinStore.App"], ["shopping", "App Store"]),
        // --- media & graphics ---
        (["Photos", "Fotos", "Microsoft Photos"], ["image-gallery", "Photos"]),
        (["Paint", "Paint 3D", "Krita"], ["graphics", "Preview"]),
        (["Camera", "Câmera"], ["camera", "Photo Booth"]),
        (["Snipping Tool", "Ferramenta de Captura", "ShareX", "Greenshot"], ["screen-recording", "Screenshot"]),
        (["Sound Recorder", "Gravador de Som", "Voice Recorder"], ["microphone", "Voice Memos"]),
        (["Media Player", "Windows Media Player", "Reprodutor Multimídia", "Groove Music", "Foobar2000", "AIMP"], ["audio-player", "Music"]),
        (["Movies & TV", "Filmes e TV", "Films & TV", "MPC-HC", "PotPlayer"], ["video-player", "TV"]),
        (["VLC media player", "VLC"], ["VLC", "video-player"]),
        (["Spotify", "Spotify Music"], ["Spotify", "audio-player"]),
        (["Maps", "Mapas"], ["map", "Maps"]),
        (["Weather", "Clima", "MSN Weather"], ["globe"]),
        (["Microsoft To Do", "To Do", "TickTick", "Todoist"], ["checklist", "Reminders"]),
        // --- offices & docs ---
        (["Word", "Microsoft Word", "Winword", "LibreOffice Writer"], ["document", "Pages"]),
        (["Excel", "Microsoft Excel", "LibreOffice Calc"], ["spreadsheet", "Numbers"]),
        (["PowerPoint", "Microsoft PowerPoint", "Powerpnt", "LibreOffice Impress"], ["presentation", "Keynote"]),
        (["Acrobat", "Adobe Acrobat", "Acrobat Reader", "Adobe Acrobat Reader", "SumatraPDF", "Foxit PDF Reader"], ["pdf", "Preview"]),
        // --- communication ---
        (["Teams", "Microsoft Teams", "ms-teams", "Slack"], ["collaboration", "Messages"]),
        (["WhatsApp", "Telegram", "Telegram Desktop", "Signal", "Discord", "Messenger"], ["messaging", "Messages"]),
        (["Zoom", "Zoom Workplace", "Skype", "Google Meet"], ["video-call", "FaceTime"]),
        (["Phone Link", "Vincular ao Celular", "Link to Windows"], ["connected-devices", "iPhone Mirroring"]),
        (["Remote Desktop Connection", "Conexão de Área de Trabalho Remota", "mstsc", "Quick Assist", "Assistência Rápida", "AnyDesk", "TeamViewer", "Windows App"], ["remote-desktop", "Screen Sharing"]),
        // --- development ---
        (["Code", "Visual Studio Code", "VSCodium"], ["code-editor", "Visual Studio Code"]),
        (["Visual Studio", "devenv", "Rider", "JetBrains Rider", "IntelliJ IDEA", "PyCharm", "WebStorm", "CLion"], ["ide", "Xcode"]),
        (["Windsurf", "Zed", "Trae"], ["ai-coding", "Cursor"]),
        (["Git Bash", "Git GUI", "Fork", "Sourcetree", "GitKraken"], ["git", "GitHub Desktop"]),
        (["Docker Desktop", "Docker", "Podman Desktop", "Rancher Desktop"], ["containers"]),
        (["Postman", "Insomnia", "Bruno"], ["api"]),
        (["HeidiSQL", "SQL Server Management Studio", "Ssms", "MySQL Workbench", "pgAdmin 4", "DataGrip"], ["database-manager", "DBeaver"]),
        // --- devices, automation & system tools ---
        (["VirtualBox", "Oracle VirtualBox", "VMware Workstation", "Hyper-V Manager", "Gerenciador do Hyper-V"], ["virtual-machine", "Parallels Desktop"]),
        (["Power Automate", "Power Automate Desktop"], ["workflow-automation", "Shortcuts"]),
        (["PowerToys", "Dev Home", "Windows Tools", "Ferramentas do Windows"], ["toolbox", "Utilities"]),
        (["Registry Editor", "Editor do Registro", "regedit", "Device Manager", "Gerenciador de Dispositivos", "Computer Management", "Gerenciamento do Computador"], ["system-tools", "System Information"]),
        (["Event Viewer", "Visualizador de Eventos"], ["logs", "Console"]),
        (["Disk Cleanup", "Limpeza de Disco", "Disk Management", "Gerenciamento de Disco"], ["storage", "Disk Utility"]),
        // --- security ---
        (["Windows Security", "Segurança do Windows", "SecHealthUI", "Malwarebytes"], ["windows-security", "shield"]),
        (["Windows Update"], ["windows-update"]),
        (["Windows Backup", "Backup do Windows"], ["backup"]),
        (["Bitwarden", "1Password", "KeePass", "KeePassXC", "Dashlane", "Proton Pass"], ["password-manager", "Passwords"]),
        (["Proton VPN", "NordVPN", "WireGuard", "OpenVPN GUI", "Surfshark"], ["vpn"]),
        // --- accessibility ---
        (["Magnifier", "Lupa"], ["zoom", "Magnifier"]),
        (["Narrator", "Narrador", "On-Screen Keyboard", "Teclado Virtual"], ["accessibility", "Accessibility Inspector"]),
        // --- AI ---
        (["Copilot", "Microsoft Copilot", "Gemini"], ["ai-assistant", "Claude"]),
        (["ChatGPT"], ["chatbot", "ai-assistant"]),
        (["Claude"], ["Claude", "ai-assistant"]),
        (["Perplexity"], ["ai-search"]),
        // --- design ---
        (["Photoshop", "Adobe Photoshop", "GIMP", "Affinity Photo", "Paint.NET"], ["photo-editor", "Pixelmator Pro"]),
        (["Illustrator", "Adobe Illustrator", "Inkscape", "Affinity Designer"], ["vector-design", "Figma"]),
        (["Premiere Pro", "Adobe Premiere Pro", "Clipchamp", "Microsoft Clipchamp", "CapCut", "Shotcut", "Kdenlive"], ["video-editor", "iMovie"]),
        (["DaVinci Resolve", "Resolve"], ["DaVinci Resolve", "video-editor"]),
        (["After Effects", "Adobe After Effects"], ["animation"]),
        (["Blender"], ["3d-modeling"]),
        (["Audacity", "Reaper", "FL Studio", "Ableton Live"], ["sound-editing", "GarageBand"]),
        (["OBS Studio", "obs64", "Streamlabs"], ["streaming"]),
        // --- gaming ---
        (["Steam", "Epic Games Launcher", "EA app", "Ubisoft Connect", "GOG Galaxy", "Battle.net", "Xbox", "Riot Client"], ["game-launcher", "Games"]),
        (["Xbox Game Bar", "Game Bar"], ["game-recording"]),
        (["Solitaire", "Microsoft Solitaire Collection", "Paciência"], ["game-controller", "Chess"]),
        // --- utilities ---
        (["7-Zip", "7-Zip File Manager", "7zFM", "WinRAR", "PeaZip", "NanaZip"], ["archive", "Archive Utility"]),
        (["qBittorrent", "Free Download Manager", "JDownloader"], ["download"]),
        (["FileZilla", "WinSCP", "Cyberduck"], ["server", "Transmit"]),
        (["Google Drive", "OneDrive", "Dropbox", "MEGAsync", "iCloud"], ["sync"]),
        // --- PWAs ---
        (["Notion", "Notion Calendar"], ["Notion"]),
        (["Figma"], ["Figma"]),
        // --- Windows tools & shell folders ---
        (["Get Help", "Obter Ajuda", "Tips", "Dicas", "Get Started", "Introdução"], ["information", "Tips"]),
        (["Feedback Hub", "Hub de Comentários"], ["communication"]),
        (["Character Map", "Mapa de Caracteres"], ["tag"]),
        (["Downloads", "Transferências"], ["download"]),
        (["Documents", "Documentos"], ["document"]),
        (["Pictures", "Imagens", "My Pictures"], ["image-gallery"]),
        (["Music", "Músicas", "My Music"], ["music"]),
        (["Videos", "Vídeos", "My Video"], ["video-file"]),
        (["Desktop", "Área de Trabalho"], ["desktop"]),
        (["Recycle Bin", "RecycleBinFolder", "Lixeira"], ["recycle-bin", "trash"]),
        // --- catch-alls ---
        (["launcher"], ["start", "Apps"]),
    ]);
}
