using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MelraZo.Modules.Games
{
    /// <summary>
    /// Reads the icons of an executable or DLL, as IconUtil's companion does; each icon comes in
    /// the shell's large icon size.
    /// </summary>
    public class IconExtractor
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private readonly string fileName;

        public IconExtractor(string fileName)
        {
            this.fileName = fileName;
            this.Count = (int)ExtractIconEx(fileName, -1, null, null, 0);
        }

        /// <summary>
        /// Number of icons in the file.
        /// </summary>
        public int Count { get; private set; }

        public Icon GetIcon(int index)
        {
            var large = new IntPtr[1];
            if (ExtractIconEx(this.fileName, index, large, null, 1) == 0 || large[0] == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return (Icon)Icon.FromHandle(large[0]).Clone();
            }
            finally
            {
                DestroyIcon(large[0]);
            }
        }
    }
}
