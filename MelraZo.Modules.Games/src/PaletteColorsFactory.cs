/*
 * Builds seven-colour palettes. CreatePaletteColors reduces an icon to at most 16 colours and
 * copies the ones that are neither white nor black into a fresh copy of the default seven, in
 * palette order. HexToColor turns six-digit hex strings into opaque colours.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MelraZo.Common.Common;

namespace MelraZo.Modules.Games
{
    public static class PaletteColorsFactory
    {
        /// <summary>
        /// Find the 7 more occuring colours (not-white/black), create a palette from these
        /// </summary>
        public static Color[] CreatePaletteColors(BitmapSource gameExeIcon)
        {
            // A new array is made on each call, so writing into it never changes the defaults that
            // other callers receive.
            Color[] paletteColors = GetDefaultPaletteColors();

            // BitmapPalette picks up to 16 representative colours from the image. With three
            // entries that are neither white nor black, for example, slots 0 to 2 are replaced and
            // slots 3 to 6 keep their defaults.
            var palette = new BitmapPalette(gameExeIcon, 16);

            var i = 0;
            foreach (var color in palette.Colors)
            {
                if (i >= paletteColors.Length) { break; }

                if (color == Colors.White) { continue; }
                if (color == Colors.Black) { continue; }

                paletteColors[i] = color;
                i++;
            }

            return paletteColors;
        }

        public static Color[] GetDefaultPaletteColors()
        {
            return new Color[]
            {
                HexToColor("4a5f6c"),
                HexToColor("fbb35f"),
                HexToColor("e84416"),
                HexToColor("230d0f"),
                HexToColor("7b8492"),
                HexToColor("31373c"),
                HexToColor("fceb65"),
            };
        }

        public static Color[] GetDefaultPaletteColors1()
        {
            return new Color[]
            {
                HexToColor("ffffff"), 
                HexToColor("193131"), 
                HexToColor("213abd"), 
                HexToColor("21bdbd"), 
                HexToColor("21bd3a"), 
                HexToColor("f26360"), 
                HexToColor("5e42c4"), 
                HexToColor("ffc000"), 
                HexToColor("842412"), 
                HexToColor("9ecb73"), 
                HexToColor("b3b3b3"), 
            };
        }

        private static Color HexToColor(string value)
        {
            // Parsing "4a5f6c" gives 0x004A5F6C, whose top byte reads as alpha 0. Only R, G and B
            // are kept, and alpha is forced to 255 below.
            System.Drawing.Color tempColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(value, 16));

            return Color.FromArgb(255, tempColor.R, tempColor.G, tempColor.B);
        }
    }
}
