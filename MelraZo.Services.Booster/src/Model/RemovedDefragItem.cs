/*
 * Name and Target pair for a removed defrag entry, marked [Serializable] and exposing public
 * read-write properties for XmlSerializer.
 */
using System.Xml.Serialization;

namespace MelraZo.Services.Booster.Model
{
    [System.Serializable]
    public class RemovedDefragItem
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Target
        /// </summary>
        public string Target { get; set; }
    }
}
