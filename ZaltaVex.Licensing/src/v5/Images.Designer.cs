namespace ZaltaVex.Licensing.v5 {
    public sealed partial class Images {
        internal static System.Drawing.Image Image01;

        internal static readonly byte[] ImageBytes01;

        internal static System.Drawing.Image Image02;

        internal static readonly byte[] ImageBytes02;

        internal static System.Drawing.Image Image03;

        internal static readonly byte[] ImageBytes03;

        internal static System.Drawing.Image Image04;

        internal static readonly byte[] ImageBytes04;

        internal static System.Drawing.Image Image05;

        internal static readonly byte[] ImageBytes05;

        internal static System.Drawing.Image Image06;

        internal static readonly byte[] ImageBytes06;

        internal static System.Drawing.Image Image07;

        internal static readonly byte[] ImageBytes07;

        internal static System.Drawing.Image Image08;

        internal static readonly byte[] ImageBytes08;

        internal static System.Drawing.Image Image09;

        internal static readonly byte[] ImageBytes09;

        internal static System.Drawing.Image Image10;

        internal static readonly byte[] ImageBytes10;

        internal static System.Drawing.Image Image11;

        internal static readonly byte[] ImageBytes11;

        internal static System.Drawing.Image Image12;

        internal static readonly byte[] ImageBytes12;

        internal static System.Drawing.Image Image13;

        internal static readonly byte[] ImageBytes13;

        internal static System.Drawing.Image Image14;

        internal static readonly byte[] ImageBytes14;

        internal static System.Drawing.Image Image15;

        internal static readonly byte[] ImageBytes15;

        internal static System.Drawing.Icon Icon16;

        internal static readonly byte[] IconBytes16;

        internal static System.Drawing.Image Image17;

        internal static readonly byte[] ImageBytes17;

        internal static System.Drawing.Image Image18;

        internal static readonly byte[] ImageBytes18;

        private Images() {
        }
    }
}
