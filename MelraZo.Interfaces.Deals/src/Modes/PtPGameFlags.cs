/*
 * Three game flags; Normal is zero, so it is the default value.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
	public enum PtPGameFlags
	{
		Normal = 0,
		Featured = 1,
		Double = 2,
	}
}
