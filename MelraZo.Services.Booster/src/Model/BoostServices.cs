/*
 * Service boost entry whose constructor starts Name and Description as empty strings rather than
 * null.
 */
namespace MelraZo.Services.Booster.Model
{
    public class BoostServices : LibBoostObject
    {
        public string Name { get; set; }

        public bool IsThirdService { get; set; }

        public string Description { get; set; }

        public BoostServices()
        {
            Name = string.Empty;
            Description = string.Empty;
        }
    }
}
