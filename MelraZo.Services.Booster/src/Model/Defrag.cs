namespace MelraZo.Services.Booster.Model
{
    /// <summary>
    /// Name of a defrag item and the target it points to.
    /// </summary>
    public class Defrag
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
