// Stand-in for the maker's UpdateUtility library (not shipped): the pieces the installer's download and
// update pages use, written from their callers.
namespace UpdateUtility
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;

    public interface IHasher
    {
        string ComputeHash(string filePath);
    }

    public class Md5Hasher : IHasher
    {
        /// <summary>Lower-case hex MD5 of the file.</summary>
        public string ComputeHash(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                var hash = md5.ComputeHash(stream);
                var builder = new StringBuilder();
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }

    public interface IRequestHandler
    {
        string GetString(string url);
    }

    public class RequestHandler : IRequestHandler
    {
        public string GetString(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }

    public interface ISimpleDownloader
    {
        /// <summary>Downloads url to targetPath, reporting the fraction done (0..1).</summary>
        void Download(string url, string targetPath, Action<double> progress);
    }

    public class SimpleDownloader : ISimpleDownloader
    {
        public void Download(string url, string targetPath, Action<double> progress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            var request = WebRequest.Create(url);
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(targetPath))
            {
                var total = response.ContentLength;
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    if (total > 0)
                    {
                        progress?.Invoke((double)done / total);
                    }
                }
            }

            progress?.Invoke(1.0);
        }
    }

    public interface IUpdateUtil
    {
        bool IsNewer(string installedVersion, string availableVersion);
    }

    public class UpdateUtil : IUpdateUtil
    {
        /// <summary>True when availableVersion is a later version than installedVersion.</summary>
        public bool IsNewer(string installedVersion, string availableVersion)
        {
            Version installed, available;
            if (!Version.TryParse(availableVersion, out available))
            {
                return false;
            }

            return !Version.TryParse(installedVersion, out installed) || available > installed;
        }
    }
}

namespace UpdateUtility.AccountManager
{
    /// <summary>The account manager as the installer registers it; the installer calls none of its members.</summary>
    public interface IAccountManager
    {
    }

    public class AccountManagerClient : IAccountManager
    {
    }
}
