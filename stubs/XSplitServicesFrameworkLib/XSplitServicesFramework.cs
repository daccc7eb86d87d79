// Stand-in for XSplitServicesFrameworkLib, the capture engine's services framework (a host program that
// loads service plugins such as "hitbox"/"twitch"/"youtube" and answers queries). Not shipped here: this
// stand-in does the host's part only. A query keeps its named values (reading a name never set throws
// COMException, as the COM storage does) and interfaces; QuerySync hands the query to the plugin of that
// service name (the assembly of that name beside this one, e.g. Twitch.dll for "twitch") and returns what
// the plugin put in the result, which stays empty when there is no such plugin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace XSplitServicesFrameworkLib
{
    /// <summary>Named string values and interfaces handed between the framework and a service plugin.</summary>
    public interface IXSplitServicesPrivateStorage
    {
        string this[string Name] { get; set; }

        object get_Interface(string Name);

        void set_Interface(string Name, object Value);
    }

    /// <summary>A service plugin: the framework calls it with the query's parameters and a result storage.</summary>
    public interface IXSplitServicesPrivateInstance
    {
        void CallServiceMethod(string serviceName, string methodName, IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults, long hEvBreak);
    }

    public interface IXSplitServicesCallback
    {
        void OnServiceResponse(int HResult, string serviceName, string methodName, XSplitServicesQuery response, string Cookie);
    }

    public interface IXSplitServicesChatCallback
    {
        void OnConnEvent(string Event, string Code, string Address);

        void OnCommEvent(string Event, string Data, string Sender, string Target);

        void OnRawCommEvent(string Data);
    }

    public interface IXSplitServicesQuery
    {
        void QueryAsync(string serviceName, string methodName, IXSplitServicesCallback pCB, string Cookie);
        XSplitServicesQuery QuerySync(string serviceName, string methodName);
        object get_Interface(string Name);
        string get_Property(string Name);
        int get_Property32(string Name);
        long get_Property64(string Name);
        uint get_PropertyU32(string Name);
        ulong get_PropertyU64(string Name);
        void set_Interface(string Name, object Value);
        void set_Property(string Name, string Value);
        void set_Property32(string Name, int pVal);
        void set_Property64(string Name, long pVal);
        void set_PropertyU32(string Name, uint pVal);
        void set_PropertyU64(string Name, ulong pVal);
        void SendCommEvent(string Event, string Data, string Target);
        void SendRawCommEvent(string Data);
    }

    /// <summary>A query: parameters in, QuerySync out.</summary>
    public class XSplitServicesQuery : IXSplitServicesQuery, IXSplitServicesPrivateStorage
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> _interfaces = new Dictionary<string, object>();

        public string this[string Name]
        {
            get
            {
                string value;
                if (!_properties.TryGetValue(Name, out value))
                {
                    throw new COMException(Name);
                }
                return value;
            }
            set { _properties[Name] = value; }
        }

        public XSplitServicesQuery QuerySync(string serviceName, string methodName)
        {
            var results = new XSplitServicesQuery();
            var folder = Path.GetDirectoryName(typeof(XSplitServicesQuery).Assembly.Location);
            var file = Directory.GetFiles(folder, "*.dll").FirstOrDefault(m => string.Equals(Path.GetFileNameWithoutExtension(m), serviceName, StringComparison.OrdinalIgnoreCase));
            var type = file == null ? null : Assembly.LoadFrom(file).GetTypes().FirstOrDefault(m => typeof(IXSplitServicesPrivateInstance).IsAssignableFrom(m) && !m.IsAbstract);
            if (type != null)
            {
                ((IXSplitServicesPrivateInstance)Activator.CreateInstance(type)).CallServiceMethod(serviceName, methodName, this, results, 0);
            }
            return results;
        }

        public void QueryAsync(string serviceName, string methodName, IXSplitServicesCallback pCB, string Cookie)
        {
            pCB?.OnServiceResponse(0, serviceName, methodName, QuerySync(serviceName, methodName), Cookie);
        }

        public object get_Interface(string Name)
        {
            return _interfaces.TryGetValue(Name, out var value) ? value : null;
        }

        public void set_Interface(string Name, object Value)
        {
            _interfaces[Name] = Value;
        }

        public string get_Property(string Name) { return this[Name]; }
        public int get_Property32(string Name) { return int.Parse(this[Name]); }
        public long get_Property64(string Name) { return long.Parse(this[Name]); }
        public uint get_PropertyU32(string Name) { return uint.Parse(this[Name]); }
        public ulong get_PropertyU64(string Name) { return ulong.Parse(this[Name]); }
        public void set_Property(string Name, string Value) { this[Name] = Value; }
        public void set_Property32(string Name, int pVal) { this[Name] = pVal.ToString(); }
        public void set_Property64(string Name, long pVal) { this[Name] = pVal.ToString(); }
        public void set_PropertyU32(string Name, uint pVal) { this[Name] = pVal.ToString(); }
        public void set_PropertyU64(string Name, ulong pVal) { this[Name] = pVal.ToString(); }

        public void SendCommEvent(string Event, string Data, string Target)
        {
        }

        public void SendRawCommEvent(string Data)
        {
        }
    }

    /// <summary>The framework's manager object; holds the configuration it is given.</summary>
    public class XSplitServicesMgr
    {
        public string Configuration { get; set; }
    }
}
