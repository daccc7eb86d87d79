/*
 * Reports a change to a named config: the property that changed plus the whole config object.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    /// <summary>
    /// T must have a public parameterless constructor.
    /// </summary>
    public class ConfigChanged<T> where T : new()
    {
        public string ChangedProperty { get; set; }

        public string ConfigName { get; set; }

        public T Config { get; set; }
    }
}
