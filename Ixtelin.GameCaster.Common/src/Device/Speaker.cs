/*
 * Describes one device entry as an observable object with string properties for name, adapter,
 * identifiers and default roles, plus an IsSelected flag. Setters drop a value equal to the
 * current one; otherwise they store it and then raise PropertyChanged with the property's name
 * constant. Two entries are equal when both Id and Name match, and the other fields play no part.
 * CommonConfig's SelectedSpeaker setter uses that == to decide whether a new Speaker replaces the
 * stored one.
 */
using System;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Common.Device
{
    /// <summary>
    /// All properties start null or false, and this class assigns none of them itself.
    /// </summary>
    public class Speaker : ObservableObjectBase
    {
        #region implicit property Name
        public const string NamePropertyName = "Name";
        private string _name = default(string);

        public string Name
        {
            get { return _name; }
            set
            {
                // String == compares text, so an equal string from a different source is treated
                // as no change and raises nothing.
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(NamePropertyName);
            }
        }
        #endregion
        #region implicit property Adapter
        public const string AdapterPropertyName = "Adapter";
        private string _Adapter = default(string);

        public string Adapter
        {
            get { return _Adapter; }
            set
            {
                if (_Adapter == value)
                {
                    return;
                }

                _Adapter = value;
                RaisePropertyChanged(AdapterPropertyName);
            }
        }
        #endregion
        #region implicit property Adapterdev
        public const string AdapterdevPropertyName = "Adapterdev";
        private string _Adapterdev = default(string);

        public string Adapterdev
        {
            get { return _Adapterdev; }
            set
            {
                if (_Adapterdev == value)
                {
                    return;
                }

                _Adapterdev = value;
                RaisePropertyChanged(AdapterdevPropertyName);
            }
        }
        #endregion
        #region implicit property Id
        public const string IdPropertyName = "Id";
        private string _Id = default(string);

        /// <summary>
        /// Id and Name are the only inputs to Equals, so editing either on a shared instance
        /// changes its identity for every comparison.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if (_Id == value)
                {
                    return;
                }

                _Id = value;
                RaisePropertyChanged(IdPropertyName);
            }
        }
        #endregion
        #region implicit property DataFlow
        public const string DataFlowPropertyName = "DataFlow";
        private string _DataFlow = default(string);

        public string DataFlow
        {
            get { return _DataFlow; }
            set
            {
                if (_DataFlow == value)
                {
                    return;
                }

                _DataFlow = value;
                RaisePropertyChanged(DataFlowPropertyName);
            }
        }
        #endregion
        #region implicit property State
        public const string StatePropertyName = "State";
        private string _State = default(string);

        public string State
        {
            get { return _State; }
            set
            {
                if (_State == value)
                {
                    return;
                }

                _State = value;
                RaisePropertyChanged(StatePropertyName);
            }
        }
        #endregion
        #region implicit property DSoundGuid
        public const string DSoundGuidPropertyName = "DSoundGuid";
        private string _DSoundGuid = default(string);

        public string DSoundGuid
        {
            get { return _DSoundGuid; }
            set
            {
                if (_DSoundGuid == value)
                {
                    return;
                }

                _DSoundGuid = value;
                RaisePropertyChanged(DSoundGuidPropertyName);
            }
        }
        #endregion
        #region implicit property WaveId
        public const string WaveIdPropertyName = "WaveId";
        private string _WaveId = default(string);

        public string WaveId
        {
            get { return _WaveId; }
            set
            {
                if (_WaveId == value)
                {
                    return;
                }

                _WaveId = value;
                RaisePropertyChanged(WaveIdPropertyName);
            }
        }
        #endregion
        #region implicit property DefaultConsole
        public const string DefaultConsolePropertyName = "DefaultConsole";
        private string _DefaultConsole = default(string);

        public string DefaultConsole
        {
            get { return _DefaultConsole; }
            set
            {
                if (_DefaultConsole == value)
                {
                    return;
                }

                _DefaultConsole = value;
                RaisePropertyChanged(DefaultConsolePropertyName);
            }
        }
        #endregion
        #region implicit property DefaultMultimedia
        public const string DefaultMultimediaPropertyName = "DefaultMultimedia";
        private string _DefaultMultimedia = default(string);

        public string DefaultMultimedia
        {
            get { return _DefaultMultimedia; }
            set
            {
                if (_DefaultMultimedia == value)
                {
                    return;
                }

                _DefaultMultimedia = value;
                RaisePropertyChanged(DefaultMultimediaPropertyName);
            }
        }
        #endregion
        #region implicit property DefaultCommunication
        public const string DefaultCommunicationPropertyName = "DefaultCommunication";
        private string _DefaultCommunication = default(string);

        public string DefaultCommunication
        {
            get { return _DefaultCommunication; }
            set
            {
                if (_DefaultCommunication == value)
                {
                    return;
                }

                _DefaultCommunication = value;
                RaisePropertyChanged(DefaultCommunicationPropertyName);
            }
        }
        #endregion
        #region implicit property IsSelected
        public const string IsSelectedPropertyName = "IsSelected";
        private bool _IsSelected = default(bool);

        /// <summary>
        /// IsSelected is left out of Equals; toggling it never makes two entries unequal.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value)
                {
                    return;
                }

                _IsSelected = value;
                RaisePropertyChanged(IsSelectedPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// The is-null checks avoid calling this operator from inside itself. Null against null is
        /// true and null against an instance is false; otherwise Equals compares Id and Name. For
        /// example, entries with Id "x" and Name "Out" are equal even when their WaveId values
        /// differ.
        /// </summary>
        public static bool operator ==(Speaker m1, Speaker m2)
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

        public static bool operator !=(Speaker m1, Speaker m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            // The as cast gives null for both a null argument and an object of another type, and
            // both lead to false.
            Speaker p = obj as Speaker;
            // This == is the Speaker overload. With p null it takes the both-null branch and
            // returns true, and with p set it returns false, so Equals is not called again.
            if (p == null)
            {
                return false;
            }

            // The string comparisons are ordinal and case-sensitive, and two null Ids or two null
            // Names compare equal.
            return Id == p.Id && Name == p.Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
