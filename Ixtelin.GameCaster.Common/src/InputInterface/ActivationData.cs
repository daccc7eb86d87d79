using System;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    /// <summary>
    /// Plain activation data. Nothing here keeps ExpiredDate and ActivePeriod consistent with each
    /// other.
    /// </summary>
    public class ActivationData
    {
        #region Public properties

        public bool IsPro { get; set; }

        public bool IsTemporaryState { get; set; }

        public TimeSpan ActivePeriod { get; set; }

        public DateTime ExpiredDate { get; set; }

      public bool IsProSuspended { get; set; }
        #endregion
    }
}
