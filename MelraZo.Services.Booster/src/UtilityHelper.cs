/*
 * Helpers for the booster service: converting native int results into NativeOperateResult and
 * NativeBoostState, prefixing an XML declaration, XmlSerializer round trips through strings,
 * streams and files, and mapping the running Windows version onto OSVersion. The serialization
 * methods catch every failure and rethrow it wrapped in a plain Exception whose InnerException
 * holds the cause, so callers looking for a specific exception type must inspect InnerException.
 */
using Microsoft.Win32;
using MelraZo.Services.Booster.Model;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster
{
    internal static class UtilityHelper
    {
        /// <summary>
        /// Enum.ToObject does not validate, so a code with no named member, such as 7, comes back
        /// as an unnamed enum value instead of throwing.
        /// </summary>
        internal static NativeOperateResult ConvertToStatusCode(int code)
        {
            return (NativeOperateResult)Enum.ToObject(typeof(NativeOperateResult), code);
        }

        /// <summary>
        /// The same unchecked conversion applies here: 6 becomes Boosted | Stoped, and 8 becomes an
        /// unnamed bit.
        /// </summary>
        internal static NativeBoostState ConvertToBoostState(int code)
        {
            return (NativeBoostState)Enum.ToObject(typeof(NativeBoostState), code);
        }

        /// <summary>
        /// Prepends a UTF-8 declaration with no separator and no check for an existing one, so
        /// "&lt;a/&gt;" becomes "&lt;?xml version="1.0" encoding="utf-8"?&gt;&lt;a/&gt;".
        /// </summary>
        internal static string ToStandardXml(this string str)
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            return xml.Append(str).ToString();
        }

        internal static string Serialize<T>(T obj)
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                try
                {
                    serializer.Serialize(memoryStream, obj);
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                // Serializing leaves the position at the end of the stream, so without this rewind
                // ReadToEnd would return an empty string.
                memoryStream.Position = 0L;
                StreamReader streamReader = new StreamReader(memoryStream);
                string end = streamReader.ReadToEnd();
                streamReader.Dispose();
                memoryStream.Dispose();
                return end;
            }
            catch (Exception ex)
            {
                // The InvalidOperationException rethrown above also lands here, so every failure
                // surfaces wrapped with this message.
                throw new Exception("Serialize failed :", ex);
            }
        }

        internal static T Deserialize<T>(string str)
        {
            T result = default(T);
            try
            {
                // A null str makes the StringReader constructor throw, and that exception is
                // wrapped like any parse error.
                using (StringReader stringReader = new StringReader(str))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    result = (T)xmlSerializer.Deserialize((TextReader)stringReader);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize failed ", ex);
            }
            return result;
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open, so the caller still
        /// owns it.
        /// </summary>
        internal static T Deserialize<T>(Stream str)
        {
            T result = default(T);
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                result = (T)xmlSerializer.Deserialize(str);
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize failed ", ex);
            }

            return result;
        }

        internal static void FileSerialize(string FilePath, object obj)
        {
            try
            {
                // FileMode.Create truncates an existing file or creates a new one, replacing any
                // previous contents.
                using (FileStream fileStream = new FileStream(FilePath, FileMode.Create))
                {
                    // The serializer uses the runtime type of obj, so a derived instance is
                    // written as that type; a null obj fails here and is wrapped together with the
                    // path.
                    XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(fileStream, obj);
                    fileStream.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("FileSerialize failed :{0}", FilePath), ex);
            }
        }

        internal static T FileDeSerialize<T>(string FilePath)
        {
            // A missing file is not an error and yields default(T), which is null for reference
            // types.
            if (File.Exists(FilePath))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                        object o = xmlSerializer.Deserialize(fileStream);
                        fileStream.Close();
                        return (T)o;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("FileDeSerialize failed :{0}", FilePath), ex);
                }
            }
            else
                return default(T);
        }

        /// <summary>
        /// 获取当前系统版本
        /// </summary>
        public static OSVersion SystemVersion
        {
            get
            {
                // Checked by major and minor version: 6.1 maps to Win7, any major 10 maps to
                // Win10, and unlisted versions such as 6.4 or 11.0 fall through to None.
                Version version = Environment.OSVersion.Version;
                if (version.Major == 5 && version.Minor == 0)
                    return OSVersion.Windows2000;
                if (version.Major == 5 && version.Minor == 1)
                    return OSVersion.XP;
                if (version.Major == 5 && version.Minor == 2)
                    return OSVersion.Windows2003;
                if (version.Major == 6 && version.Minor == 0)
                    return OSVersion.Vista;
                if (version.Major == 6 && version.Minor == 1)
                    return OSVersion.Win7;
                if (version.Major == 6 && version.Minor == 2)
                    return OSVersion.Win8;
                if (version.Major == 6 && version.Minor == 3)
                    return OSVersion.WindowBlue;
                if (version.Major == 10)
                    return OSVersion.Win10;
                return OSVersion.None;
            }
        }
    }
}
