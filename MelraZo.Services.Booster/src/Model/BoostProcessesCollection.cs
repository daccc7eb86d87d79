/*
 * List of BoostProcesses serialized under root element BoostProcessesCollection, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [XmlRoot("BoostProcessesCollection", Namespace = "", IsNullable = false)]
    public class BoostProcessesCollection : List<BoostProcesses>
    {
    }
}
