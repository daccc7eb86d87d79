// Stand-in for the maker's ComponentsDiagnoser library: checks a component DLL under the
// application folder against its MD5, and downloads one (plain, zip or bzip2) into that folder
// with progress, checking the MD5 before the file is put in place. Encrypted downloads need the
// maker's decoder, which cannot be had: they end as FailCompleted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip;

namespace ComponentsDiagnoser
{
    public enum DetectResults
    {
        Match,
        NotFound,
        Mismatch,
    }

    public enum DownloadFileType
    {
        Normal,
        Zip,
        Bz2,
        Encrypt,
    }

    public enum DownloadStatus
    {
        SuccessCompleted,
        FailCompleted,
    }

    public class DownloadItem
    {
        public Exception Error { get; set; }
    }

    public class DownloadProcessChangedEventArgs : EventArgs
    {
        public long TotalTransferedSize { get; set; }
        public long TotalSize { get; set; }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadStatus Status { get; set; }
        public List<DownloadItem> Downlist { get; set; }
    }

    public static class ComponentFactory
    {
        public static ComponentsDiagnose GetComponentsDiagnose()
        {
            return new ComponentsDiagnose(AppDomain.CurrentDomain.BaseDirectory);
        }
    }

    public class ComponentsDiagnose
    {
        private readonly string _baseDirectory;

        public ComponentsDiagnose(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
        }

        public event EventHandler<DownloadProcessChangedEventArgs> DownloadProcessChanged;
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        public DetectResults DetectDll(string path, string version, string md5)
        {
            var fullPath = Path.Combine(_baseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(fullPath))
            {
                return DetectResults.NotFound;
            }
            return string.Equals(FileMd5(fullPath), md5, StringComparison.OrdinalIgnoreCase) ? DetectResults.Match : DetectResults.Mismatch;
        }

        /// <summary>
        /// Starts the download and returns; the outcome comes through DownloadCompleted.
        /// </summary>
        public void DownloadDll(string name, string uri, string directory, string version, string md5, DownloadFileType type)
        {
            Task.Run(() => Download(name, uri, directory, md5, type));
        }

        private async Task Download(string name, string uri, string directory, string md5, DownloadFileType type)
        {
            var item = new DownloadItem();
            try
            {
                if (type == DownloadFileType.Encrypt)
                {
                    throw new NotSupportedException("Encrypted component downloads need the maker's decoder.");
                }

                var targetDir = string.IsNullOrEmpty(directory) ? _baseDirectory : Path.Combine(_baseDirectory, directory);
                Directory.CreateDirectory(targetDir);
                var downloaded = Path.Combine(targetDir, name + ".download");
                var unpacked = Path.Combine(targetDir, name + ".new");

                using (var client = new HttpClient())
                using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    var total = response.Content.Headers.ContentLength ?? 0;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = File.Create(downloaded))
                    {
                        var buffer = new byte[81920];
                        long done = 0;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            DownloadProcessChanged?.Invoke(this, new DownloadProcessChangedEventArgs { TotalTransferedSize = done, TotalSize = total > 0 ? total : done });
                        }
                    }
                }

                Unpack(downloaded, unpacked, name, type);
                File.Delete(downloaded);
                if (!string.IsNullOrEmpty(md5) && !string.Equals(FileMd5(unpacked), md5, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(unpacked);
                    throw new InvalidDataException("MD5 of the downloaded component does not match.");
                }
                var target = Path.Combine(targetDir, name);
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(unpacked, target);
            }
            catch (Exception ex)
            {
                item.Error = ex;
            }

            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs
            {
                Status = item.Error == null ? DownloadStatus.SuccessCompleted : DownloadStatus.FailCompleted,
                Downlist = new List<DownloadItem> { item },
            });
        }

        private static void Unpack(string source, string target, string name, DownloadFileType type)
        {
            switch (type)
            {
                case DownloadFileType.Bz2:
                    using (var input = File.OpenRead(source))
                    using (var output = File.Create(target))
                    {
                        BZip2.Decompress(input, output, false);
                    }
                    break;
                case DownloadFileType.Zip:
                    using (var zip = new ZipFile(source))
                    {
                        var entry = zip.GetEntry(name);
                        if (entry == null)
                        {
                            throw new FileNotFoundException("Component not in the archive.", name);
                        }
                        using (var input = zip.GetInputStream(entry))
                        using (var output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                    break;
                default:
                    File.Copy(source, target, true);
                    break;
            }
        }

        private static string FileMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
