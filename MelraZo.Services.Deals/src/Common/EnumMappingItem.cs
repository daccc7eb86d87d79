/*
 * Immutable pair linking one enum value to its wire string; EnumMapping searches an array of
 * these.
 */
namespace MelraZo.Services.Deals.Common
{
    class EnumMappingItem
    {
        public readonly object EnumValue;
        public readonly string StringValue;

        public EnumMappingItem(object enumValue, string stringValue)
        {
            this.EnumValue = enumValue;
            this.StringValue = stringValue;
        }
    }
}
