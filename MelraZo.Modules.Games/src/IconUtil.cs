/*
 * Static helpers read the raw bytes behind a System.Drawing.Icon. They split a multi-image icon
 * into single-image icons, report the bit depth of its first image, and copy it into a Bitmap. The
 * static constructor builds a delegate that reads the Icon's non-public iconData field directly.
 * GetIconData uses that delegate and falls back to saving the icon to memory when the field holds
 * null. Split and GetBitCount read those bytes at fixed offsets: a six-byte header with the image
 * count at offset 4, followed by one 16-byte directory entry per image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace MelraZo.Modules.Games
{
    /// <summary>
    /// Provides helper methods for icon management.
    /// </summary>
    public static class IconUtil
    {

        private delegate byte[] GetIconDataDelegate(Icon icon);
        /// <summary>
        /// Cached reader for the non-public field. It is built once in the static constructor and
        /// shared by every call.
        /// </summary>
        private static GetIconDataDelegate getIconData;

        static IconUtil()
        {
            // Passing typeof(Icon) as the owner lets the dynamic method read a non-public member
            // of Icon. The emitted body loads the argument, loads iconData from it and returns
            // that value.
            DynamicMethod method = new DynamicMethod("GetIconData", typeof(byte[]), new Type[] { typeof(Icon) }, typeof(Icon));

            FieldInfo iconDataField = typeof(Icon).GetField("iconData", BindingFlags.NonPublic | BindingFlags.Instance);
            ILGenerator gen = method.GetILGenerator();
            gen.Emit(OpCodes.Ldarg_0);
            gen.Emit(OpCodes.Ldfld, iconDataField);
            gen.Emit(OpCodes.Ret);

            getIconData = (GetIconDataDelegate)method.CreateDelegate(typeof(GetIconDataDelegate));
        }

        /// <summary>
        /// Splits multiple icons to a set of icons, each containing one image.
        /// </summary>
        public static Icon[] Split(Icon icon)
        {

            if (icon == null)
                throw new ArgumentNullException("icon");

            byte[] data = GetIconData(icon);

            List<Icon> icons = new List<Icon>();

            // Current number of icons
            int count = BitConverter.ToUInt16(data, 4);

            // Each pass builds a one-image icon from the i-th 16-byte directory entry, which
            // starts at 6 + 16 * i. For i = 2 that is byte 38.
            for (int i = 0; i < count; i++)
            {

                // The values named width and height are the 32-bit words at bytes 8 and 12 of that
                // entry. Below, height is used as the source offset and width as the number of
                // image bytes copied.
                int width = BitConverter.ToInt32(data, 6 + 16 * i + 8);
                int height = BitConverter.ToInt32(data, 6 + 16 * i + 12);

                using (BinaryWriter writer = new BinaryWriter(new MemoryStream(22 + width)))
                {

                    // Copies the first four header bytes unchanged, then writes a count of 1 in
                    // place of the original image count.
                    writer.Write(data, 0, 4);

                    writer.Write((short)1);

                    // Copies the first 12 bytes of the entry. It then writes 22 as the four-byte
                    // data offset: 6 header bytes plus one 16-byte entry, so the new icon's image
                    // data starts right after its own directory.
                    writer.Write(data, 6 + 16 * i, 12);

                    writer.Write(22);

                    writer.Write(data, height, width);

                    // Rewinds so the Icon constructor reads from the header rather than from the
                    // end, where the writer left the position.
                    writer.BaseStream.Seek(0, SeekOrigin.Begin);

                    icons.Add(new Icon(writer.BaseStream));

                }

            }

            return icons.ToArray();
        }

        /// <summary>
        /// Converts an <see cref="Icon"/> to a 32 bits PARGB <see cref="Bitmap"/>.
        /// </summary>
        public static Bitmap ToBitmap(Icon icon)
        {

            if (icon == null)
                throw new ArgumentNullException("icon");

            using (MemoryStream stream = new MemoryStream())
            {

                icon.Save(stream);

                // Image.FromStream needs its stream for the bitmap's whole lifetime. The result is
                // therefore a copy made with new Bitmap before the stream and the temporary bitmap
                // are disposed.
                using (Bitmap bitmap = (Bitmap)Image.FromStream(stream))
                {
                    return new Bitmap(bitmap);
                }

            }

        }

        /// <summary>
        /// Gets the bits count of the given icon.
        /// </summary>
        public static int GetBitCount(Icon icon)
        {

            if (icon == null)
                throw new ArgumentNullException("icon");

            byte[] data = GetIconData(icon);

            // The sixteen bytes compared start at offset 22, where the first image's data begins
            // after a six-byte header and one entry. When they match, byte 47 picks the multiplier
            // and byte 46 is the per-sample depth, so type 6 with depth 8 gives 32.
            if (data.Length >= 51 &&
                 data[22] == 0x89 && data[23] == 0x50 && data[24] == 0x4E && data[25] == 0x47 && data[26] == 0x0D && data[27] == 0x0A && data[28] == 0x1A && data[29] == 0x0A && data[30] == 0x00 && data[31] == 0x00 && data[32] == 0x00 && data[33] == 0x0D && data[34] == 0x49 && data[35] == 0x48 && data[36] == 0x44 && data[37] == 0x52)
            {
                switch (data[47])
                {
                    // Greyscale
                    case 0:
                        return data[46];
                    // True color
                    case 2:
                        return data[46] * 3;
                    // Indexed
                    case 3:
                        return data[46];
                    // Greyscale/Alpha
                    case 4:
                        return data[46] * 2;
                    // True color/Alpha
                    case 6:
                        return data[46] * 4;
                    default:
                        break;
                }

            }
            else if (data.Length >= 22)
            {
                // Otherwise the result is the 16-bit field at offset 12, which is byte 6 of the
                // first directory entry.
                return BitConverter.ToUInt16(data, 12);
            }

            // Reached both for data shorter than 22 bytes and for a matched signature whose byte
            // 47 is none of the listed cases.
            throw new ArgumentException("The icon is corrupt. Couldn't read the header.", "icon");
        }

        /// <summary>
        /// Returns the icon's cached bytes when present. An Icon without them is serialized with
        /// Save, so callers get a byte array either way.
        /// </summary>
        private static byte[] GetIconData(Icon icon)
        {
            byte[] data = getIconData(icon);

            if (data != null)
                return data;

            using (MemoryStream stream = new MemoryStream())
            {

                icon.Save(stream);

                return stream.ToArray();

            }
        }

    }
}
