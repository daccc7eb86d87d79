/*
 * Describes one webcam entry as an observable object. Its Key, Value and IsRealSense properties
 * notify on change, while its InputTypes list does not. Equals, == and != treat two entries as
 * equal when Key and Value match, ignoring IsRealSense and InputTypes.
 */
using Ixtelin.GameCaster.Common.Models;
using System.Collections.Generic;

namespace Ixtelin.GameCaster.Common.Device
{
    public class Webcam : ObservableObjectBase
    {
        #region implicit property Key
        public const string KeyPropertyName = "Key";
        private string _Key = default(string);

        public string Key
        {
            get { return _Key; }
            set
            {
                if (_Key == value)
                {
                    return;
                }

                _Key = value;
                RaisePropertyChanged(KeyPropertyName);
            }
        }
        #endregion
        #region implicit property Value
        public const string ValuePropertyName = "Value";
        private string _Value = default(string);

        public string Value
        {
            get { return _Value; }
            set
            {
                if (_Value == value)
                {
                    return;
                }

                _Value = value;
                RaisePropertyChanged(ValuePropertyName);
            }
        }
        #endregion
        #region implicit property IsRealSense
        public const string IsRealSensePropertyName = "IsRealSense";
        private bool _IsRealSense = default(bool);

        public bool IsRealSense
        {
            get { return _IsRealSense; }
            set
            {
                if (_IsRealSense == value)
                {
                    return;
                }

                _IsRealSense = value;
                RaisePropertyChanged(IsRealSensePropertyName);
            }
        }
        #endregion
        #region member field InputTypes
        /// <summary>
        /// The list starts null and has no change notification; replacing it or changing its
        /// contents raises nothing.
        /// </summary>
        public List<string> InputTypes { get; set; }
        #endregion

        public override bool Equals(object obj)
        {
            // The as cast gives null for a null or non-Webcam argument. The following p == null
            // uses the operator below, which handles nulls with the is-null pattern and so does
            // not call Equals again.
            Webcam p = obj as Webcam;
            if (p == null)
            {
                return false;
            }

            return p.Key == Key && p.Value == Value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Both null is equal and exactly one null is unequal; otherwise Key and Value decide
        /// through Equals.
        /// </summary>
        public static bool operator ==(Webcam m1, Webcam m2)
        {
            if (m1 is null && m2 is null)
            {
                return true;
            }
            else if ((m1 is null && m2 is not null) || (m1 is not null && m2 is null))
            {
                return false;
            }
            return m1.Equals(m2);
        }

        public static bool operator !=(Webcam m1, Webcam m2)
        {
            return !(m1 == m2);
        }
    }
}
