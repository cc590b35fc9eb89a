using System.Runtime.InteropServices;

namespace GarneTo.App.Native;

/// <summary>DWM's live thumbnails: another window's picture, drawn by the compositor into ours.</summary>
internal static class Thumbnails
{
    [StructLayout(LayoutKind.Sequential)]
    struct SIZE { public int Width, Height; }

    [StructLayout(LayoutKind.Sequential)]
    struct Properties
    {
        public int Flags;
        public Monitors.RECT Destination, Source;
        public byte Opacity;
        public bool Visible, SourceClientAreaOnly;
    }

    const int DWM_TNP_RECTDESTINATION = 0x1, DWM_TNP_OPACITY = 0x4, DWM_TNP_VISIBLE = 0x8;

    [DllImport("dwmapi.dll")] static extern int DwmRegisterThumbnail(nint destination, nint source, out nint thumbnail);
    [DllImport("dwmapi.dll")] static extern int DwmUnregisterThumbnail(nint thumbnail);
    [DllImport("dwmapi.dll")] static extern int DwmQueryThumbnailSourceSize(nint thumbnail, out SIZE size);
    [DllImport("dwmapi.dll")] static extern int DwmUpdateThumbnailProperties(nint thumbnail, ref Properties properties);

    /// <summary>A thumbnail of <paramref name="source"/> drawn into <paramref name="destination"/>;
    /// 0 when DWM declines.</summary>
    public static nint Register(nint destination, nint source) =>
        DwmRegisterThumbnail(destination, source, out var thumbnail) == 0 ? thumbnail : 0;

    /// <summary>The source window's size in device pixels; (0, 0) when unknown.</summary>
    public static (int Width, int Height) SourceSize(nint thumbnail) =>
        DwmQueryThumbnailSourceSize(thumbnail, out var size) == 0 ? (size.Width, size.Height) : (0, 0);

    /// <summary>Shows the thumbnail, opaque, at a rectangle in the destination's device pixels.</summary>
    public static void Show(nint thumbnail, int left, int top, int right, int bottom)
    {
        var properties = new Properties
        {
            Flags = DWM_TNP_RECTDESTINATION | DWM_TNP_OPACITY | DWM_TNP_VISIBLE,
            Destination = new Monitors.RECT { Left = left, Top = top, Right = right, Bottom = bottom },
            Opacity = 255,
            Visible = true,
        };
        DwmUpdateThumbnailProperties(thumbnail, ref properties);
    }

    public static void Unregister(nint thumbnail) => DwmUnregisterThumbnail(thumbnail);
}
