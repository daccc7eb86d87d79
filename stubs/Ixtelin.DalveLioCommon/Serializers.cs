// Stand-in for the serializers of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public interface IXmlSerializer
    {
        string Serialize<T>(T value);

        T Deserialize<T>(string xml);
    }

    /// <summary>XML through DataContractSerializer (the installer's own records).</summary>
    public class DataContractXmlSerializer : IXmlSerializer
    {
        public virtual string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(writer))
            {
                new DataContractSerializer(typeof(T)).WriteObject(xmlWriter, value);
                xmlWriter.Flush();
                return writer.ToString();
            }
        }

        public virtual T Deserialize<T>(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }

    /// <summary>XML through XmlSerializer (the server's manifests).</summary>
    public class DefaultXmlSerializer : IXmlSerializer
    {
        public string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }

    /// <summary>DataContract XML protected for this machine (Windows data protection), as base64 text.</summary>
    public class CryptoDataContractXmlSerializer : DataContractXmlSerializer
    {
        public override string Serialize<T>(T value)
        {
            var plain = Encoding.UTF8.GetBytes(base.Serialize(value));
            return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.LocalMachine));
        }

        public override T Deserialize<T>(string xml)
        {
            var plain = ProtectedData.Unprotect(Convert.FromBase64String(xml), null, DataProtectionScope.LocalMachine);
            return base.Deserialize<T>(Encoding.UTF8.GetString(plain));
        }
    }
}
