namespace Ixtelin.GameCaster.Common.Configs
{
    public class ConfigCarrier
    {
        /// <summary>
        /// Typed as object, so the receiver relies on ConfigTypeName to know which config type it
        /// holds. Set both together.
        /// </summary>
        public object Config { get; set; }
        /// <summary>
        /// GameCasterAgent uses the config type name to convert the Config object property, 
        /// because Config contains derived classes from AllConfig class
        /// </summary>
        public string ConfigTypeName { get; set; }
    }
}
