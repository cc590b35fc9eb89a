using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GarneTo.App.Icons;

/// <summary>What the shell says a target is called and looks like.</summary>
internal sealed record ShellItem(string Name, BitmapSource? Icon);

/// <summary>
/// Names and icons straight from the shell, through IShellItem, for anything it can parse: a
/// path, a <c>shell:</c> folder, an AppsFolder entry.
/// </summary>
internal static class ShellItems
{
    [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellItem
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        object BindToHandler(nint bindContext, ref Guid handler, ref Guid riid);
        IShellItem GetParent();
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string GetDisplayName(uint sigdn);
    }

    [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IShellItemImageFactory
    {
        [PreserveSig]
        int GetImage(SIZE size, int flags, out nint bitmap);
    }

    [StructLayout(LayoutKind.Sequential)]
    struct SIZE { public int Width, Height; }

    [StructLayout(LayoutKind.Sequential)]
    struct BITMAP { public int Type, Width, Height, WidthBytes; public short Planes, BitsPixel; public nint Bits; }

    [StructLayout(LayoutKind.Sequential)]
    struct BITMAPINFOHEADER
    {
        public int Size, Width, Height;
        public short Planes, BitCount;
        public int Compression, SizeImage, XPelsPerMeter, YPelsPerMeter, ClrUsed, ClrImportant;
    }

    internal const uint SIGDN_NORMALDISPLAY = 0, SIGDN_PARENTRELATIVEPARSING = 0x80018001;
    const int SIIGBF_ICONONLY = 0x4;

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    static extern int SHCreateItemFromParsingName(string path, nint bindContext, ref Guid riid, out IShellItem item);
    [DllImport("gdi32.dll")] static extern int GetObject(nint handle, int size, out BITMAP bitmap);
    [DllImport("gdi32.dll")] static extern int GetDIBits(nint dc, nint bitmap, uint start, uint lines, byte[] bits, ref BITMAPINFOHEADER info, uint usage);
    [DllImport("gdi32.dll")] static extern bool DeleteObject(nint handle);
    [DllImport("user32.dll")] static extern nint GetDC(nint hwnd);
    [DllImport("user32.dll")] static extern int ReleaseDC(nint hwnd, nint dc);

    /// <summary>The shell's item for a target; null when it cannot parse it.</summary>
    internal static IShellItem? Parse(string target)
    {
        var riid = typeof(IShellItem).GUID;
        return SHCreateItemFromParsingName(target, 0, ref riid, out var item) == 0 ? item : null;
    }

    /// <summary>A target's display name and its icon at <paramref name="size"/> pixels; null when
    /// the shell cannot parse the target.</summary>
    public static ShellItem? Load(string target, int size) => Parse(target) is { } item ? From(item, size) : null;

    internal static ShellItem From(IShellItem item, int size) =>
        new(item.GetDisplayName(SIGDN_NORMALDISPLAY), Image(item, size));

    static BitmapSource? Image(IShellItem item, int size)
    {
        if (item is not IShellItemImageFactory factory
            || factory.GetImage(new SIZE { Width = size, Height = size }, SIIGBF_ICONONLY, out var hbitmap) != 0)
            return null;
        try
        {
            GetObject(hbitmap, Marshal.SizeOf<BITMAP>(), out var bitmap);
            // A negative height asks for the rows top-down, whichever way the shell stored them; the
            // shell's 32-bit icons carry premultiplied alpha, which CreateBitmapSourceFromHBitmap drops.
            var header = new BITMAPINFOHEADER
            {
                Size = Marshal.SizeOf<BITMAPINFOHEADER>(), Width = bitmap.Width, Height = -bitmap.Height, Planes = 1, BitCount = 32,
            };
            var pixels = new byte[bitmap.Width * bitmap.Height * 4];
            var dc = GetDC(0);
            var lines = GetDIBits(dc, hbitmap, 0, (uint)bitmap.Height, pixels, ref header, 0);
            ReleaseDC(0, dc);
            if (lines == 0) return null;
            var icon = BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Pbgra32, null, pixels, bitmap.Width * 4);
            // Frozen, so a catalogue loaded off the UI thread can hand it over.
            icon.Freeze();
            return icon;
        }
        finally { DeleteObject(hbitmap); }
    }
}
