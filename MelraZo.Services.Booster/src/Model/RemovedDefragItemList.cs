/*
 * List of RemovedDefragItem serialized under root element RemovedDefragItemList, no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [System.Serializable]
    [XmlRoot("RemovedDefragItemList", Namespace = "", IsNullable = false)]
    public class RemovedDefragItemList : List<RemovedDefragItem>
    {

    }
}
