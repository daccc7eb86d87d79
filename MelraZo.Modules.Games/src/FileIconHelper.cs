/*
 * Turns image files, folders, shortcuts and executables into frozen WPF bitmaps for game tiles,
 * and handles related file chores: cover downloads, image encoding, recursive copying, size text
 * and shell dialogs. Icon work either decodes an image file through CreateThumbnail or gets a
 * System.Drawing icon and converts its handle to a BitmapSource at 96x96. Cover downloads build a
 * cleaned file name in the default cover folder, fetch into a temporary file through
 * DownloadCover, then give the finished path to the game item. Several members swallow errors and
 * return null or nothing, while GetGameIcon, ShowFileWorkDirectory, ConvertStorageSize,
 * CopyAllFilesToDestinationDirectory, GenerateImage and DownloadCover can throw to the caller.
 */
namespace MelraZo.Modules.Games
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using Common;
    using Common.Logging;
    using Interfaces.Games.Models;
    using MelraZo.Interfaces.Games;
    using ViewModels;

    public static class FileIconHelper
    {
        /// <summary>
        /// Output formats for GenerateImage, each mapped there to one WPF encoder; any other
        /// numeric value cast to this type makes GenerateImage throw.
        /// </summary>
        public enum ImageFormat
        {
            JPG = 0, BMP = 1, PNG = 2, GIF = 3, TIF = 4
        }

        /// <summary>
        /// Lower-case, dot-prefixed extensions, so CheckFileIsImage can compare them directly with
        /// a lowered Path.GetExtension result.
        /// </summary>
        public static readonly string[] ImageFileExt = { ".bmp", ".jpg", ".png", ".ico", ".jpeg", ".gif" };

        /// <summary>
        /// Shared by every DownloadUninstalledGameCover call, so cover download tasks are queued on
        /// one scheduler capped at a concurrency level of five.
        /// </summary>
        private static TaskFactory coverDownloadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(5));

        /// <summary>
        /// Shell query used by GetDirectoryIcon; the struct passed by reference receives the icon
        /// handle that is read afterwards from hIcon.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern int GetFileInfo(string pszPath, int dwFileAttributes, ref FileInfomation psfi,
            int cbFileInfo, int uFlags);

        /// <summary>
        /// Shell launcher used by ShowFileProperties to run the "properties" verb on a file.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        //给出文件夹路径，获取图标
        public static BitmapSource GetDirectoryIcon(string path)
        {
            // Asks the shell for the path's icon, wraps the returned hIcon as a System.Drawing
            // icon, converts it to a GDI bitmap and then to a BitmapSource; any failure on the way
            // yields null. Freezing lets the result be used from threads other than the one that
            // built it.
            var sfi = new FileInfomation();
            try
            {
                GetFileInfo(path, 0, ref sfi, System.Runtime.InteropServices.Marshal.SizeOf(sfi),
                    (int)(0x000000100 | 0x0000000));
                var source = Imaging.CreateBitmapSourceFromHBitmap(Icon.FromHandle(sfi.hIcon).ToBitmap().GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            catch
            {
                return null;
            }
        }

        //给出文件路径，获取图标
        public static BitmapSource GetFileIcon(string path)
        {
            // Empty or missing paths return null before any extraction, so callers get null both
            // for absent files and for extraction errors.
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return null;
            }

            try
            {
                var source = Imaging.CreateBitmapSourceFromHIcon(Icon.ExtractAssociatedIcon(path).Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Produces a 96x96 tile image: ordinary image files are decoded through CreateThumbnail,
        /// while .ico, .url and .exe files become an icon that is split into its single images,
        /// with the best one rendered at 96x96. Returns null for a missing path or when no icon is
        /// found, such as an executable with no icon resources.
        /// </summary>
        public static BitmapSource GetGameIcon(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return null;
            }

            try
            {
                var info = (new System.IO.FileInfo(path));
                // The extension is lowered so "Game.EXE" and "game.exe" take the same branch; a
                // file without extension gets an empty string and goes down the image path.
                var ext = (info.Extension ?? string.Empty).ToLower();

                // handle the icon files
                if (ext != ".ico" && ext != ".exe" && ext != ".url")
                {
                    // Passing None instead of the DelayCreation default makes decoding happen now,
                    // so a bad image file is caught inside CreateThumbnail and comes back as null.
                    return CreateThumbnail(path, 96, 96, createOptions: BitmapCreateOptions.None);
                }

                // exe/url/ico
                Icon gameIcon = null;
                if (ext == ".ico")
                {
                    gameIcon = new Icon(path);
                }
                else if (ext == ".url")
                {
                    // A .url shortcut gives the icon named in its IconFile entry, or null when it
                    // has none, which ends in a null result.
                    gameIcon = FileIconHelper.GetUrlIcon(path);
                }
                else
                {
                    var extractor = new IconExtractor(path);
                    // Only the first icon of the executable is used; with none, gameIcon stays
                    // null and the method returns null.
                    if (extractor.Count > 0)
                    {
                        gameIcon = extractor.GetIcon(0);
                    }
                }

                // ugly hack to get the 96x96 icon from the "good" icons
                if (gameIcon != null)
                {
                    // icon must be available at 96x96 to get a pixel-perfect right icon, might be scaled from other valid icon
                    // alternatively to speed up, the highest icon can be taken and scaled by WPF (be aware that the current
                    // context may require a greater size then 96x96, so best to keep the Size "open")
                    try
                    {
                        // Each split entry is one size and depth stored in the icon, so the loop
                        // can choose among them instead of taking whatever the handle renders by
                        // default.
                        var bitmapIcons = IconUtil.Split(gameIcon);
                        Icon tmpHighIcon = null;
                        int highValue = 0;

                        foreach (var icon in bitmapIcons)
                        {
                            // Bit depth is read from a non-public field of Icon by reflection; if
                            // that field is absent, every entry scores 0 and the choice rests on
                            // width alone.
                            var field = icon.GetType().GetField("bestBitDepth",
                                System.Reflection.BindingFlags.Instance |
                                System.Reflection.BindingFlags.NonPublic);
                            var value = 0;
                            if (field != null)
                            {
                                value = (int)field.GetValue(icon);
                            }

                            // An entry replaces the current pick when it is the first, has a
                            // higher depth score, or is wider without a higher score. Example:
                            // 32x32 at 32 bits, then 48x48 at 8, then 256x256 at 32: 32x32 is
                            // taken first, 48x48 replaces it as wider (score drops to 8), and
                            // 256x256 replaces that with the higher score.
                            if (tmpHighIcon == null ||
                                highValue < value ||
                                tmpHighIcon.Width < icon.Width && highValue >= value)
                            {
                                tmpHighIcon = icon;
                                highValue = value;
                            }
                        }
                        // The chosen image is scaled to 96x96 by the conversion, so smaller
                        // entries are enlarged and larger ones reduced.
                        var imageSource = Imaging.CreateBitmapSourceFromHIcon(tmpHighIcon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(96, 96));
                        imageSource.Freeze();
                        return imageSource;
                    }
                    catch(Exception)
                    {
                        // Reached when splitting or selection fails, including an empty split that
                        // leaves tmpHighIcon null; the unsplit icon is then converted at the same
                        // 96x96 size.
                        LogService.Error(String.Format("Icon file error : {0}",path));
                        var imageSource = Imaging.CreateBitmapSourceFromHIcon(gameIcon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(96, 96));
                        imageSource.Freeze();
                        return imageSource;
                    }
                }
                return null;
            }
            catch (Exception exception)
            {
                // Errors outside the inner fallback, such as an unreadable .ico or .url file,
                // reach the caller.
                throw exception;
            }
        }

        /// <summary>
        ///     Creates a BitmapImage from an image file (single thumbnail of frame 0).
        ///
        /// 更多实现方式参考：http://stackoverflow.com/questions/23231161/is-there-a-wpf-class-similar-to-system-drawing-image-fromfile
        /// 更多介绍参考：https://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapcreateoptions.aspx#F:System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation
        /// </summary>
        /// <param name="filePath">The file path and name.</param>
        /// <param name="width">The maximum width of the image.</param>
        /// <param name="height">The maximum height of the image.</param>
        /// <param name="cacheOption">The BitmapCacheOption to use.</param>
        /// <param name="createOptions"></param>
        /// <returns>
        ///     The created BitmapFrame
        /// </returns>

        public static BitmapSource CreateThumbnail(
            string filePath, 
            int? width = 120, 
            int? height = null, 
            BitmapCacheOption cacheOption = BitmapCacheOption.OnLoad,
            BitmapCreateOptions createOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache)
        {
            // The BitmapImage is built between BeginInit and EndInit because UriSource and decode
            // sizes can only be set during initialisation. Setting one decode dimension lets WPF
            // keep the aspect ratio, so the default call decodes 120 pixels wide with proportional
            // height. OnLoad caching reads the file completely at load, so it is not held open
            // afterwards. Any failure returns null.
            try
            {
                var source = new BitmapImage();
                source.BeginInit();
                // RelativeOrAbsolute accepts both full paths and relative ones such as the
                // "./Images/..." default cover path.
                source.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
                source.CacheOption = cacheOption;
                source.CreateOptions = createOptions;

                if (width.HasValue)
                {
                    source.DecodePixelWidth = width.Value;
                }
                if (height.HasValue)
                {
                    source.DecodePixelHeight = height.Value;
                }

                source.EndInit();

                // Frozen when possible so the image can be handed to other threads; a source that
                // cannot freeze is returned unfrozen.
                if (source.CanFreeze)
                {
                    source.Freeze();
                }

                return source;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// 获取背景颜色
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static SolidColorBrush GetGameIconBackground(BitmapSource icon)
        {
            // Picks a tile background from the icon: WPF reduces the image to a palette of up to
            // 16 colours, and the first entry that is not exactly Colors.White or Colors.Black
            // wins, so near-white or near-black entries still count. Example: a palette of White,
            // #FF2A6FB0, Black gives a #2A6FB0 brush; a palette of only white and black falls back
            // to black. The brush is frozen before return.
            SolidColorBrush tmpBrush = null;

            BitmapPalette palette = new BitmapPalette(icon, 16);
            foreach (System.Windows.Media.Color color in palette.Colors)
            {
                if (color != Colors.White && color != Colors.Black)
                {
                    tmpBrush = new SolidColorBrush(color);
                    break;
                }
            }

            if (tmpBrush == null)
            {
                tmpBrush = new SolidColorBrush(Colors.Black);
            }
            tmpBrush.Freeze();
            return tmpBrush;
        }

        public static void SavePngImage(string filePath, BitmapSource image)
        {
            // A null or empty path or a null image does nothing; FileMode.Create overwrites an
            // existing file, and encoding or write errors are swallowed, so the caller gets no
            // sign of failure.
            if (string.IsNullOrEmpty(filePath) || image == null)
            {
                return;
            }

            try
            {
                using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder { Frames = { BitmapFrame.Create(image) } };
                    encoder.Save(fileStream);
                }
            }
            catch
            {
            }
        }

        public static bool CheckFileIsImage(string fileName)
        {
            // Only the extension is checked, case-insensitively: "cover.JPG" matches, and the
            // file's contents are never read.
            if (ImageFileExt.Contains(System.IO.Path.GetExtension(fileName).ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     是否系统隐藏文件夹
        /// </summary>
        /// <param name="dirInfo"></param>
        /// <returns></returns>
        public static bool IsSystemHidden(System.IO.DirectoryInfo dirInfo)
        {
            // A root such as a drive has no parent and is never reported. Otherwise the attribute
            // names in the flags' string form, e.g. "Hidden, System, Directory", must include both
            // Hidden and System, so a folder that is only hidden returns false.
            if (dirInfo.Parent == null)
            {
                return false;
            }

            var value = dirInfo.Attributes.ToString();
            if (value.IndexOf("Hidden") > -1 && value.IndexOf("System") > -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     打开文件属性框
        /// </summary>
        /// <param name="filename"></param>
        public static void ShowFileProperties(string filename)
        {
            // Does nothing for a missing file, and errors from the shell call are swallowed.
            try
            {
                if (!System.IO.File.Exists(filename))
                {
                    return;
                }

                var info = new SHELLEXECUTEINFO();
                // cbSize must hold the struct's marshalled size for the shell to accept the
                // struct.
                info.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(info);
                info.fMask = 0x0000000C;
                info.lpVerb = "properties";
                info.lpFile = filename;
                info.nShow = 5;
                ShellExecuteEx(ref info);
            }
            catch
            {
            }
        }

        public static void ShowFileWorkDirectory(string fileName)
        {
            try
            {
                if (!System.IO.File.Exists(fileName))
                {
                    throw new Exception("ShowFileWorkDirectory failed file not exist");
                }
                // Starting a folder path through Process.Start opens that folder in the shell's
                // file browser; the file itself is not selected.
                System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(fileName));
            }
            catch (Exception e)
            {
                // Every failure, including the missing-file case above, is rethrown wrapped, with
                // the method name and the inner exception text in the message.
                throw new Exception(string.Format("ShowFileWorkDirectory: {0}", e), e);
            }
        }

        /// <summary>
        /// Thresholds sit at 1000, 1000×1024 and 1000×1024² while divisors are powers of 1024, so a
        /// value moves to the next unit just before reaching a full 1024. Example: 999 gives
        /// "999.00 bytes", 1000 gives "1.0 KB" (1000/1024 ≈ 0.98), and 1,048,576,000 gives "1.0
        /// GB". Negative sizes throw.
        /// </summary>
        public static string ConvertStorageSize(double size)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (size >= 1024 * 1024 * 1000)
            {
                return string.Format("{0:N1} GB", (size / (1024.0 * 1024 * 1024)));
            }

            if (size >= 1024 * 1000)
            {
                return string.Format("{0:N1} MB", (size / (1024.0 * 1024)));
            }

            if (size >= 1000)
            {
                return string.Format("{0:N1} KB", (size / 1024.0));
            }

            return string.Format("{0:0.00} bytes", size);
        }

        public static bool CheckFileIsInUse(string fileName)
        {
            System.IO.FileStream stream = null;
            try
            {
                // Tries an exclusive write open; success means no other handle holds the file. Any
                // failure, not only a sharing conflict, returns true, so a missing or read-only
                // file also counts as in use.
                stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.None);
                return false;
            }
            catch
            {
                return true;
            }
            finally
            {
                // The probe stream is closed at once so the check itself does not leave the file
                // locked.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Recursively mirrors orginalDir into destDir: destDir is created if needed, each file is
        /// copied over any existing one, and each subdirectory is copied by a recursive call into a
        /// same-named subfolder. At every level, files are handled before subdirectories.
        /// </summary>
        public static void CopyAllFilesToDestinationDirectory(string orginalDir, string destDir)
        {
            if (!System.IO.Directory.Exists(destDir))
            {
                System.IO.Directory.CreateDirectory(destDir);
            }

            var dir = new System.IO.DirectoryInfo(orginalDir);
            foreach (var file in dir.EnumerateFiles())
            {
                var destFilePath = $@"{destDir}\{file.Name}";
                try
                {
                    // A failed delete is ignored; CopyTo with overwrite then tries to replace the
                    // file again and throws if it also cannot.
                    if (System.IO.File.Exists(destFilePath))
                    {
                        System.IO.File.Delete(destFilePath);
                    }
                }
                catch
                {
                }
                file.CopyTo(destFilePath, true);
            }

            foreach (var subDir in dir.EnumerateDirectories())
            {
                var destSubDir = $@"{destDir}\{subDir.Name}";
                CopyAllFilesToDestinationDirectory(subDir.FullName, destSubDir);
            }
        }

        public static System.Drawing.Icon GetUrlIcon(string path)
        {
            // Reads the whole shortcut as text and takes the path between "IconFile=" and the
            // first ".ico" in it, keeping the extension. Example: for content "IconFile=C:\a.ico",
            // start is 0 and end is 13, so Substring(9, 8) is "C:\a.ico". Without either marker it
            // returns null; the named icon is loaded directly, so a missing icon file throws.
            string content = System.IO.File.ReadAllText(path);
            var start = content.IndexOf("IconFile=");
            var end = content.IndexOf(".ico");
            if (start != -1 && end != -1)
            {
                return new System.Drawing.Icon(content.Substring(start + 9, end - start - 5));
            }

            return null;
        }

        public static void DownloadUninstalledGameCover(GameItem game, string url)
        {
            // The cover file is the game name stripped of invalid file-name characters plus ".png"
            // in the default cover folder; an existing file is applied at once and nothing is
            // downloaded.
            string filePath = $@"{MelraZo.Common.Common.CommonPaths.DefaultGameCoverDirectory}\{GenerateGameCoverName(game.Name)}.png";
            if (System.IO.File.Exists(filePath))
            {
                game.UpdateDefaultCover(filePath);
                return;
            }

            // Fire-and-forget: the download is queued on the limited factory, the call returns
            // immediately, and failures are only logged; the game's cover is updated from the
            // background task once the file exists.
            coverDownloadTaskFactory.StartNew(
                async () =>
                {
                    try
                    {
                        await DownloadCover(filePath, url);
                        game.UpdateDefaultCover(filePath);
                    }
                    catch (Exception exception)
                    {
                        LogService.Error($"download uninstalled game's cover failed:{url} " + exception.Message +
                                         exception.StackTrace);
                    }
                });
        }

        /// <summary>
        /// Awaitable variant: when no saved cover exists, the game first shows the bundled default
        /// cover decoded at 240 pixels wide, then switches to the downloaded file; on failure the
        /// default stays and the error is logged.
        /// </summary>
        public static async Task DownloadUninstalledGameCoverAsync(GameItem game, string url)
        {
            string filePath = $@"{MelraZo.Common.Common.CommonPaths.DefaultGameCoverDirectory}\{GenerateGameCoverName(game.Name)}.png";
            if (System.IO.File.Exists(filePath))
            {
                game.UpdateDefaultCover(filePath);
                return;
            }

            var image = CreateThumbnail(@"./Images/Games/DefaultGameCover.png", width: 240, createOptions: BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache);
            game.UpdateDefaultCover(image);

            try
            {
                await DownloadCover(filePath, url);
                game.UpdateDefaultCover(filePath);
            }
            catch (Exception exception)
            {
                LogService.Error($"download uninstalled game's cover failed:{url} " + exception.Message +
                                 exception.StackTrace);
            }
        }

        public static RenderTargetBitmap RenderVisaulToBitmap(Visual vsual, int width, int height)
        {
            // Rendering at 96 DPI makes width and height the same in pixels and in
            // device-independent units.
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            target.Render(vsual);
            return target;
        }

        public static void GenerateImage(BitmapSource bitmap, ImageFormat format, System.IO.Stream destStream)
        {
            BitmapEncoder encoder = null;
            // Wraps the bitmap in a single frame and writes it with the encoder for the requested
            // format.
            switch (format)
            {
                case ImageFormat.JPG:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFormat.PNG:
                    encoder = new PngBitmapEncoder();
                    break;
                case ImageFormat.BMP:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFormat.GIF:
                    encoder = new GifBitmapEncoder();
                    break;
                case ImageFormat.TIF:
                    encoder = new TiffBitmapEncoder();
                    break;
                default:
                    throw new InvalidOperationException();
            }
            BitmapFrame frame = BitmapFrame.Create(bitmap);
            encoder.Frames.Add(frame);
            encoder.Save(destStream);
        }

        /// <summary>
        /// Downloads into target + ".tmp" and moves it into place only once the download finishes,
        /// so a partial file never appears under the cover name; e.g. "Halo.png" is fetched as
        /// "Halo.png.tmp". A stale temporary file is deleted first, and the finally block removes
        /// any leftover after a failure. Download and move errors reach the caller, and both
        /// callers check for an existing cover before calling.
        /// </summary>
        private static async Task DownloadCover(string target, string source)
        {
            var client = new System.Net.WebClient();
            var tempPath = target + ".tmp";

            try
            {
                if (System.IO.File.Exists(tempPath))
                {
                    try
                    {
                        System.IO.File.Delete(tempPath);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                await client.DownloadFileTaskAsync(source, tempPath);
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Move(tempPath, target);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (System.IO.File.Exists(tempPath))
                {
                    try
                    {
                        System.IO.File.Delete(tempPath);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }

        private static string GenerateGameCoverName(string gameName)
        {
            // Null or empty names map to "default". Otherwise every character invalid in a file
            // name is removed, e.g. "Half-Life: 2" becomes "Half-Life 2"; a name made only of
            // invalid characters comes back empty.
            if (string.IsNullOrEmpty(gameName))
            {
                return @"default";
            }

            var invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (var charItem in invalidChars)
            {
                gameName = gameName.Replace(charItem.ToString(), string.Empty);
            }
            return gameName;
        }
    }
}
