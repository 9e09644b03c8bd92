/*
 * Mirrors the Windows bitmap info header with fixed byte offsets, so the struct matches the
 * 40-byte native layout when it is marshalled to or from raw bitmap memory.
 */
namespace EvdeVik;

using System;
using System.Runtime.InteropServices;

//
// Bitmap info header layout
//
[StructLayout(LayoutKind.Explicit)]
public struct BITMAPINFOHEADER
{
    [FieldOffset(0)]
    public int biSize;
    [FieldOffset(4)]
    public int biWidth;
    [FieldOffset(8)]
    public int biHeight;
    /// <summary>
    /// The two 16-bit fields share bytes 12 to 15.
    /// </summary>
    [FieldOffset(12)]
    public Int16 biPlanes;
    [FieldOffset(14)]
    public Int16 biBitCount;
    [FieldOffset(16)]
    public int biCompression;
    [FieldOffset(20)]
    public int biSizeImage;
    [FieldOffset(24)]
    public int biXPelsperMeter;
    [FieldOffset(28)]
    public int biYPelsPerMeter;
    [FieldOffset(32)]
    public int biClrUsed;
    [FieldOffset(36)]
    public int biClrImportant;

}
