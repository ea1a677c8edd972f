/*
 * The GDI, window and memory functions BitmapFile calls to copy a window's pixels into a device
 * independent bitmap.
 */
using System;
using System.Runtime.InteropServices;

namespace Dratalin.GI{
  /// <summary>
  /// Platform calls into user32, gdi32 and kernel32.
  /// </summary>
  internal static class Windows{
    /// <summary>
    /// Raster operation for BitBlt that copies the source rectangle to the destination unchanged.
    /// </summary>
    public const uint SRCCOPY = 0x00CC0020;

    public enum DIBColors : uint{
      DIB_RGB_COLORS = 0
    }

    /// <summary>
    /// Each DC obtained here must be handed back with ReleaseDC for the same window handle.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr GetDC(IntPtr hwnd);

    [DllImport("user32.dll")]
    public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

    [DllImport("user32.dll")]
    public static extern IntPtr GetCapture();

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    /// <summary>
    /// On success ppvBits receives a pointer to the bitmap's pixel memory, which stays valid until
    /// the bitmap is freed with DeleteObject.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern unsafe IntPtr CreateDIBSection(IntPtr hdc, byte* pbmi, uint usage, byte** ppvBits, IntPtr hSection, uint offset);

    /// <summary>
    /// Returns the object that was selected into the DC before this call.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

    [DllImport("gdi32.dll")]
    public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, uint rop);

    [DllImport("gdi32.dll")]
    public static extern bool DeleteObject(IntPtr obj);

    [DllImport("gdi32.dll")]
    public static extern bool DeleteDC(IntPtr hdc);

    /// <summary>
    /// Bound to RtlMoveMemory, so the source and destination ranges may overlap.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
    public static extern unsafe void CopyMemory(byte* dst, byte* src, int len);
  }
}
