/*
 * List of BoostServices serialized under root element BoostServicesCollection, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [XmlRoot("BoostServicesCollection", Namespace = "", IsNullable = false)]
    public class BoostServicesCollection : List<BoostServices>
    {
    }
}
