using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.GameCaster.Common.Serializer
{
    /// <summary>
    /// Dynamic view of an XML document: a member name reads the attribute or child element of that
    /// name. A child without elements of its own reads as its text; several children of one name
    /// read as a list.
    /// </summary>
    public class DynamicXml : DynamicObject
    {
        private readonly XElement _root;

        private DynamicXml(XElement root)
        {
            _root = root;
        }

        public static dynamic Parse(string xmlString)
        {
            return new DynamicXml(XDocument.Parse(xmlString).Root);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;

            var att = _root.Attribute(binder.Name);
            if (att != null)
            {
                result = att.Value;
                return true;
            }

            var nodes = _root.Elements(binder.Name).ToList();
            if (nodes.Count > 1)
            {
                result = nodes.Select(n => n.HasElements ? (object)new DynamicXml(n) : n.Value).ToList();
                return true;
            }

            var node = nodes.FirstOrDefault();
            if (node != null)
            {
                result = node.HasElements ? (object)new DynamicXml(node) : node.Value;
                return true;
            }

            return false;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            if (binder.Type == typeof(string))
            {
                result = _root.Value;
                return true;
            }
            return base.TryConvert(binder, out result);
        }

        public override string ToString()
        {
            return _root.Value;
        }
    }
}
