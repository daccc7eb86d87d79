/*
 * Exception for an unmapped enum value or string; Message returns ToString, so both give the same
 * formatted text, and a null property prints as blank.
 */
using System;

namespace MelraZo.Services.Deals.Common
{
    public class EnumMappingItemNotFoundException : Exception
    {
        public object EnumValue { get; set; }
        public string EnumString { get; set; }

        public override string Message
        {
            get
            {
                return ToString();
            }
        }

        public override string ToString()
        {
            return String.Format("Enum item mapping not found, enum value: {0}, enum string: {1}", EnumValue, EnumString);
        }
    }
}
