/*
 * Defines the fixed palette of System.Drawing colors for the UI, grouped into blue, grey and
 * yellow ramps plus a single green and red. FromArgb with three components sets alpha to 255, so
 * every color is fully opaque. Within each ramp a higher number is darker: Grey1 is near white at
 * 0xfa and Grey11 near black at 0x1f.
 */
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    internal static class TelvonexColors
    {
        public static readonly Color Blue2 = Color.FromArgb(0x78, 0xd9, 0xff);
        public static readonly Color Blue3 = Color.FromArgb(0x3d, 0xc8, 0xff);
        public static readonly Color Blue4 = Color.FromArgb(0x00, 0x9d, 0xDC);
        public static readonly Color Blue5 = Color.FromArgb(0x00, 0x82, 0xb5);

        /// <summary>
        /// Written in decimal, unlike the rest; it equals 0x8d, 0xc6, 0x3f.
        /// </summary>
        public static readonly Color Green = Color.FromArgb(141, 198, 63);

        public static readonly Color Grey1 = Color.FromArgb(0xfa, 0xfa, 0xfa);
        public static readonly Color Grey2 = Color.FromArgb(0xf4, 0xf4, 0xf4);
        public static readonly Color Grey3 = Color.FromArgb(0xe6, 0xe6, 0xe6);
        public static readonly Color Grey4 = Color.FromArgb(0xcd, 0xcd, 0xcd);
        public static readonly Color Grey5 = Color.FromArgb(0xb2, 0xb2, 0xb2);
        public static readonly Color Grey6 = Color.FromArgb(0x8c, 0x8c, 0x8c);
        public static readonly Color Grey7 = Color.FromArgb(0x66, 0x66, 0x66);
        public static readonly Color Grey8 = Color.FromArgb(0x4d, 0x4d, 0x4d);
        public static readonly Color Grey9 = Color.FromArgb(0x37, 0x37, 0x37);
        public static readonly Color Grey10 = Color.FromArgb(0x2b, 0x2b, 0x2b);
        public static readonly Color Grey11 = Color.FromArgb(0x1f, 0x1f, 0x1f);

        public static readonly Color Red = Color.FromArgb(0xed, 0x1a, 0x3b);

        public static readonly Color Yellow1 = Color.FromArgb(0xff, 0xf8, 0xe3);
        public static readonly Color Yellow2 = Color.FromArgb(0xff, 0xe9, 0xa9);
        public static readonly Color Yellow3 = Color.FromArgb(0xff, 0xdb, 0x6e);
        public static readonly Color Yellow4 = Color.FromArgb(0xff, 0xcc, 0x33);
        public static readonly Color Yellow5 = Color.FromArgb(0xf0, 0xb4, 0x00);
    }
}
