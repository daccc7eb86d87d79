/*
 * List of Tweak entries serialized under root element TweakCollection, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [XmlRoot("TweakCollection", Namespace = "", IsNullable = false)]
    public class TweakCollection : List<Tweak>
    {
    }
}
