/*
 * Holds FPS counter display settings, a show flag plus colour and position strings, as an
 * observable object. Its setters skip equal values and otherwise raise PropertyChanged with the
 * name constants. Equality is delegated to JsonHelper.PublicInstancePropertiesEqual, and == and !=
 * handle nulls first. AllConfig's FPSConfig setter uses that == to ignore assignments equal to the
 * current instance.
 */
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class FPSConfig : ObservableObjectBase
    {
        #region property IsShowFPS
        public const string IsShowFPSPropertyName = "IsShowFPS";
        private bool _IsShowFPS = default(bool);

        public bool IsShowFPS
        {
            get { return _IsShowFPS; }
            set
            {
                if (_IsShowFPS == value)
                {
                    return;
                }

                _IsShowFPS = value;
                RaisePropertyChanged(IsShowFPSPropertyName);
            }
        }
        #endregion

        #region property Color
        public const string ColorPropertyName = "Color";
        /// <summary>
        /// Color and Position start null and CreateDefaultConfig sets neither, so consumers must
        /// cope with null. The setters accept any string without checking its form.
        /// </summary>
        private string _Color = default(string);

        public string Color
        {
            get { return _Color; }
            set
            {
                if (_Color == value)
                {
                    return;
                }

                _Color = value;
                RaisePropertyChanged(ColorPropertyName);
            }
        }
        #endregion

        #region property Position
        public const string PositionPropertyName = "Position";
        private string _Position = default(string);

        public string Position
        {
            get { return _Position; }
            set
            {
                if (_Position == value)
                {
                    return;
                }

                _Position = value;
                RaisePropertyChanged(PositionPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// Two nulls are equal and one null is unequal. The is-null pattern keeps the check from
        /// calling this operator again.
        /// </summary>
        public static bool operator ==(FPSConfig m1, FPSConfig m2)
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

        public static bool operator !=(FPSConfig m1, FPSConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FPSConfig))
                return false;

            return JsonHelper.PublicInstancePropertiesEqual<FPSConfig>(this, (FPSConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
