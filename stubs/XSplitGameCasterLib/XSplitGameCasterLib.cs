// Stand-in for XSplitGameCasterLib, the type library of the capture/stream engine (a host program that is
// not shipped). Plain stand-in that only lets the code run: properties are kept by name, Init starts
// nothing, and no object, frame or event ever comes from an engine.
using System.Collections.Generic;

namespace XSplitGameCasterLib
{
    public interface IXSplitGameCasterCB
    {
        void OnHotKeyCustom(uint HotKey);
        void OnOverlayCallCustom(string name, string value, out string ret);
        void OnOverlayEvent(string _evet, string code, string desc);
        void OnStreamBandwidthUsage(string usage);
        void OnStreamEvent(string _event, string code, string desc);
    }

    public interface IXSplitGameCasterCamera
    {
        void get_PictureSize(out int width, out int height);
        void get_PictureData(out int data, out int size);
    }

    public class XSplitGameCaster
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public string this[string name]
        {
            get { lock (_properties) { return _properties.TryGetValue(name, out var value) ? value : null; } }
            set { lock (_properties) { _properties[name] = value; } }
        }

        public string Configuration { get; set; }

        public void Init()
        {
        }

        public object get_Object(string name)
        {
            lock (_objects) { return _objects.TryGetValue(name, out var value) ? value : null; }
        }

        public void set_Object(string name, object value)
        {
            lock (_objects) { _objects[name] = value; }
        }
    }
}
