/*
 * Pairs an ISO currency symbol with a map of rates keyed by string. The map is created up front
 * and has no setter, so it is never null and callers fill it in place.
 */
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class ExchangeRate
    {
        private string _isoCurrencySymbol;
        public string ISOCurrencySymbol
        {
            get { return _isoCurrencySymbol; }
            set { _isoCurrencySymbol = value; }
        }

        private Dictionary<string, double> _rates = new Dictionary<string, double>();
        public Dictionary<string, double> Rates
        {
            get { return _rates; }
        }
    }
}
