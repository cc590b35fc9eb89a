using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GarneTo.App.Native;

/// <summary>A display, by its monitor handle.</summary>
internal readonly record struct Monitor(nint Handle)
{
    /// <summary>Its work area (the screen less the taskbar) in DIPs at <paramref name="scale"/>.</summary>
    public Rect WorkIn(double scale)
    {
        var work = Monitors.Work(Handle);
        return new Rect(work.Left / scale, work.Top / scale, (work.Right - work.Left) / scale, (work.Bottom - work.Top) / scale);
    }
}

internal static class Monitors
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT { public int Left, Top, Right, Bottom; }

    [StructLayout(LayoutKind.Sequential)]
    struct MONITORINFO { public int Size; public RECT Monitor, Work; public int Flags; }

    [StructLayout(LayoutKind.Sequential)]
    struct POINT { public int X, Y; }

    const int MONITOR_DEFAULTTONEAREST = 2;
    const uint SWP_NOSIZE = 0x1, SWP_NOZORDER = 0x4, SWP_NOACTIVATE = 0x10;

    [DllImport("user32.dll")] static extern nint MonitorFromPoint(POINT point, int flags);
    [DllImport("user32.dll")] static extern bool GetMonitorInfo(nint monitor, ref MONITORINFO info);
    [DllImport("user32.dll")] static extern bool SetWindowPos(nint hwnd, nint after, int x, int y, int width, int height, uint flags);

    /// <summary>The monitor nearest a point in device pixels.</summary>
    public static Monitor At(int x, int y) => new(MonitorFromPoint(new POINT { X = x, Y = y }, MONITOR_DEFAULTTONEAREST));

    internal static RECT Work(nint monitor)
    {
        var info = new MONITORINFO { Size = Marshal.SizeOf<MONITORINFO>() };
        GetMonitorInfo(monitor, ref info);
        return info.Work;
    }

    /// <summary>Moves the window onto the monitor, so that the DPI WPF reports for it afterwards
    /// is that monitor's rather than the one it was last shown on.</summary>
    public static void MoveOnto(Window window, Monitor monitor)
    {
        var work = Work(monitor.Handle);
        SetWindowPos(new WindowInteropHelper(window).EnsureHandle(), 0, work.Left, work.Top, 0, 0,
            SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
    }
}
