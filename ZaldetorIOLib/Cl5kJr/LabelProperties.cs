/*
 * Declares four plain structs describing label elements (an image, a box or line, a text field and
 * a barcode), each with position and size plus per-element flags held as single bytes. Sequential
 * layout and MarshalAs on the string fields let the marshaler convert each struct to and from a
 * fixed-size unmanaged block, so changing field order or types changes that block.
 */
using System;
using System.Runtime.InteropServices;

namespace Cl5kJr
{
    /// <summary>
    /// With sequential layout and default packing, an Int32 that follows Byte fields is aligned to
    /// a four-byte boundary, so padding sits between them, and trailing Byte fields are padded up
    /// to the struct's alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyImage
    {
        public Int32 Left;
        public Int32 Top;
        public Int32 Width;
        public Int32 Height;
        public Int32 Rotation;
        public Byte Opaque;
        public Byte MagnitudeX;
        public Byte MagnitudeY;
        /// <summary>
        /// ByValTStr embeds the string inline as a fixed array of 2048 characters, and a longer
        /// string is truncated when marshaled; character width follows the struct's character set,
        /// left at its default here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public String CmpPath;
        public Int32 ID;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyBoxLine
    {
        public Int32 Left;
        public Int32 Top;
        public Int32 Width;
        public Int32 Height;
        public Byte Opaque;
        public Byte Border;
        public Byte Type;
        public Byte Color;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyString
    {
        public Int32 FieldType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String Text;
        public Int32 Left;
        public Int32 Top;
        public Int32 Width;
        public Int32 Height;
        public Byte Rotation;
        public Byte Opaque;
        public Byte Wordwrap;
        public Byte NoType;
        public Byte Italic;
        public Byte UnderLine;
        public Byte Strikeout;
        public Byte Shadow;
        public Byte Bold;
        public Byte Reverse;
        public Byte DoubleStrikeout;
        public Byte Outline;
        public Byte FontTable;
        public Byte MagnitudeX;
        public Byte MagnitudeY;
        public Byte AutoShrink;
        public Byte Interspacing;
        public Byte LineSpacing;
        public Byte SingleFontID;
        public Byte DoubleFontID;
        public Byte FixedWidth;
        public Byte MirrorX;
        public Byte AlignHorizontal;
        public Byte AlignVertical;
        public Byte TextRotation;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyBarcode
    {
        public Int32 FieldType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String SampleNumber;
        public Int32 Left;
        public Int32 Top;
        public Int32 Width;
        public Int32 Height;
        public Int32 Rotation;
        public Byte Opaque;
        public Byte BarType;
        /// <summary>
        /// Follows the two Byte fields Opaque and BarType, so with default packing two padding
        /// bytes precede it in the unmanaged block.
        /// </summary>
        public Int32 FullHeight;
        public Int32 BarHeight;
        public Int32 TextHeight;
        public Byte HRIPosition;
        public Byte HRIPrint;
        public Byte HRIChecksum;
        public Byte HRIStartStop;
        public Byte BarWidth;
        public Byte BarGuard;
        public Byte BarSafetyLine;
        public Byte UseOcr;
        public Byte ChecksumType;
        public Byte MagnitudeX;
        public Byte MagnitudeY;
        public Byte AutoShrink;
        public Byte Interspacing;
        public Byte LineSpacing;
        public Byte SingleFontID;
        public Byte DoubleFontID;
        public Byte FixedWidth;
        public Byte MirrorX;
        public Byte AlignHorizontal;
        public Byte AlignVertical;
        public Byte TextRotation;
        public Byte Wordwrap;
        public Byte FontTable;
        public Byte Italic;
        public Byte Outline;
        public Byte UnderLine;
        public Byte Shadow;
        public Byte Bold;
        public Byte Strikeout;
        public Byte DoubleStrikeout;
        public Byte Reverse;
    }
}
