/*
 * Holds one remaining unit count as an int, zero by default, with no range check.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class GameDealDorneRaExtension
    {
        private int _remainingUnitCount;
        public int RemainingUnitCount
        {
            get { return _remainingUnitCount; }
            set { _remainingUnitCount = value; }
        }
    }
}
