/*
 * Holds a fixed set of drawing resources as static fields, each pairing a System.Drawing object
 * with a byte array of the same name ending in Data. The byte arrays are readonly, so only a
 * static initializer or static constructor of this class can set them, while the Image and Icon
 * fields stay writable by any code in the assembly.
 */
namespace ZaltaVex.Licensing.Core
{
    using System.Drawing;

    public sealed partial class Images
    {
        internal static Image Image01;
        internal static readonly byte[] Image01Data;
        internal static Image Image02;
        internal static readonly byte[] Image02Data;
        internal static Image Image03;
        internal static readonly byte[] Image03Data;
        internal static Image Image04;
        internal static readonly byte[] Image04Data;
        internal static Image Image05;
        internal static readonly byte[] Image05Data;
        internal static Image Image06;
        internal static readonly byte[] Image06Data;
        internal static Image Image07;
        internal static readonly byte[] Image07Data;
        internal static Image Image08;
        internal static readonly byte[] Image08Data;
        internal static Image Image09;
        internal static readonly byte[] Image09Data;
        internal static Image Image10;
        internal static readonly byte[] Image10Data;
        internal static Image Image11;
        internal static readonly byte[] Image11Data;
        internal static Image Image12;
        internal static readonly byte[] Image12Data;
        internal static Image Image13;
        internal static readonly byte[] Image13Data;
        internal static Image Image14;
        internal static readonly byte[] Image14Data;
        internal static Image Image15;
        internal static readonly byte[] Image15Data;
        /// <summary>
        /// Unlike the other pairs this one holds an Icon, and it takes the place of number 16 in
        /// the otherwise sequential naming.
        /// </summary>
        internal static Icon AppIcon;
        internal static readonly byte[] AppIconData;
        internal static Image Image17;
        internal static readonly byte[] Image17Data;
        internal static Image Image18;
        internal static readonly byte[] Image18Data;

        /// <summary>
        /// With sealed, the private constructor stops outside code from creating or deriving the
        /// class, so it is used only through its static fields.
        /// </summary>
        private Images()
        {
        }
    }
}
