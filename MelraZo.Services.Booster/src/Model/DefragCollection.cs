/*
 * List of Defrag items serialized under root element DefragCollection, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [XmlRoot("DefragCollection", Namespace = "", IsNullable = false)]
    public class DefragCollection : List<Defrag>
    {
    }
}
