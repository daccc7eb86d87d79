// Stand-in for the maker's VerificationInfoManager library: keeps a record of type T in a file,
// bound to one user. The file holds the record as XML and a SHA-256 digest of the user name and
// that XML; a record written for another user, or changed after it was written, reads as null.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace VerificationInfoManager
{
    public class VerificationInfoManager<T> where T : class
    {
        private readonly string _userName;

        public VerificationInfoManager(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }
            _userName = userName;
        }

        public bool SaveVerifyData(T data, string path)
        {
            try
            {
                string xml;
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, data);
                    xml = writer.ToString();
                }
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(path, Digest(xml) + "\n" + xml, Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public T GetVerifyData(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                var content = File.ReadAllText(path, Encoding.UTF8);
                var split = content.IndexOf('\n');
                if (split < 0)
                {
                    return null;
                }
                var xml = content.Substring(split + 1);
                if (!string.Equals(content.Substring(0, split), Digest(xml), StringComparison.Ordinal))
                {
                    return null;
                }
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string Digest(string xml)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(_userName + "\n" + xml)));
            }
        }
    }
}
