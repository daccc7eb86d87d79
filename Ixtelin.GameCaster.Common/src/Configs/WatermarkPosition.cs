using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    /// <summary>
    /// Holds a watermark rectangle as start and end coordinates, with change notification on each
    /// coordinate. Equals and == both compare all four values exactly; GetHashCode stays with the
    /// base implementation.
    /// </summary>
    public class WatermarkPosition : ObservableObjectBase
    {
        public const string StartXPropertyName = "StartX";

        private double _StartX;

        public double StartX
        {
            get { return _StartX; }
            set
            {
                // Uses exact double equality, so a coordinate computed as 0.1 + 0.2 counts as a
                // change from 0.3.
                if (_StartX == value) return;
                _StartX = value;
                RaisePropertyChanged(StartXPropertyName);
            }
        }

        public const string StartYPropertyName = "StartY";

        private double _StartY;

        public double StartY
        {
            get { return _StartY; }
            set
            {
                if (_StartY == value) return;
                _StartY = value;
                RaisePropertyChanged(StartYPropertyName);
            }
        }

        public const string EndXPropertyName = "EndX";

        private double _EndX;

        public double EndX
        {
            get { return _EndX; }
            set
            {
                if (_EndX == value) return;
                _EndX = value;
                RaisePropertyChanged(EndXPropertyName);
            }
        }

        public const string EndYPropertyName = "EndY";

        private double _EndY;

        public double EndY
        {
            get { return _EndY; }
            set
            {
                if (_EndY == value) return;
                _EndY = value;
                RaisePropertyChanged(EndYPropertyName);
            }
        }

        public override bool Equals(object obj)
        {
            var m = obj as WatermarkPosition;
            // This comparison goes through the overloaded == below. If m is null,
            // ReferenceEquals(null, null) returns true, so Equals returns false. If m is not null,
            // the operator compares coordinates, so the null case still has to be ruled out first.
            if (m == (WatermarkPosition)null)
            {
                return false;
            }
            return (this.StartX == m.StartX) && (this.StartY == m.StartY) && (this.EndX == m.EndX) && (this.EndY == m.EndY);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(WatermarkPosition m1, WatermarkPosition m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            // Compares the four coordinates directly rather than calling Equals; the order differs
            // from Equals, but the result is the same.
            return (m1.EndX == m2.EndX) && (m1.EndY == m2.EndY) && (m1.StartX == m2.StartX) && (m1.StartY == m2.StartY);
        }

        public static bool operator !=(WatermarkPosition m1, WatermarkPosition m2)
        {
            return !(m1 == m2);
        }
    }
}
