/*
 * Bindable pair of chat colors, a name color and a text color held as strings. Each setter raises
 * PropertyChanged with its property's name only when the value changes. Two instances are equal,
 * through both Equals and ==, when both strings match, whatever their references.
 */
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Common.Stream
{
    public class ChatColor : ObservableObjectBase
    {
        public const string NameColorPropertyName = "NameColor";
        string _NameColor;
        public string NameColor
        {
            get
            {
                return _NameColor;
            }
            set
            {
                if (_NameColor == value)
                {
                    return;
                }
          
                _NameColor = value;

              
                RaisePropertyChanged(NameColorPropertyName);
            }
        }


        public const string TextColorPropertyName = "TextColor";
        string _TextColor;
        public string TextColor
        {
            get
            {
                return _TextColor;
            }
            set
            {
                if (_TextColor == value)
                {
                    return;
                }
            
                _TextColor = value;

           
                RaisePropertyChanged(TextColorPropertyName);
            }
        }

        /// <summary>
        /// Returns false for null or any object that is not a ChatColor; otherwise it compares both
        /// color strings ordinally.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as ChatColor;
            if (model == null)
            {
                return false;
            }

            return NameColor == model.NameColor && TextColor == model.TextColor;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(ChatColor m1, ChatColor m2)
        {
            // Casting to object keeps these reference checks from recursing into this operator;
            // two nulls are equal, and one null is not.
            if ((object)m1 == (object)m2)
                return true;
            if ((object)m1 == null || (object)m2 == null)
                return false;
            return m1.NameColor == m2.NameColor && m1.TextColor == m2.TextColor;
        }

        public static bool operator !=(ChatColor m1, ChatColor m2)
        {
            return !(m1 == m2);
        }
    }
}
