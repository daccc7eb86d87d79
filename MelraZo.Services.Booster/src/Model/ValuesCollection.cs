/*
 * String list written as a Values element with one Value child per entry, starting empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    public class ValuesCollection
    {
        [XmlArray("Values")]
        [XmlArrayItem("Value")]
        public List<string> Values { get; set; }

        public ValuesCollection()
        {
            Values = new List<string>();
        }
    }
}
