/*
 * List of BoostOthers serialized under root element BoostOthersCollection, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [XmlRoot("BoostOthersCollection", Namespace = "", IsNullable = false)]
    public class BoostOthersCollection : List<BoostOthers>
    {
    }
}
