/*
 * Compile-time fallback values for the deals region and ISO currency code.
 */
namespace MelraZo.Interfaces.Deals
{
	public static class DealsConstants
	{
		public const string DefaultRegion = "US";
		public const string DefaultISOCurrencySymbol = "USD";
    }
}
