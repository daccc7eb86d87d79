/*
 * Describes one device entry as an observable object: string properties for name, adapter,
 * identifiers and default roles, plus an IsSelected flag. Each setter ignores a value equal to the
 * current one; otherwise it stores the value and raises PropertyChanged with its name constant.
 * Equality rests on Id and Name alone, through Equals and the == and != operators, so entries
 * differing only in other fields compare equal. CommonConfig's SelectedMicrophone setter depends
 * on this when deciding whether an assignment changes anything.
 */
using System;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Common.Device
{
    /// <summary>
    /// Every property starts null or false. Nothing in this class fills them, so callers populate
    /// each one.
    /// </summary>
    public class Microphone : ObservableObjectBase
    {
        #region implicit property Name
        public const string NamePropertyName = "Name";
        private string _Name = default(string);

        public string Name
        {
            get { return _Name; }
            set
            {
                // String == compares contents, so assigning an equal string from another source
                // raises nothing.
                if (_Name == value)
                {
                    return;
                }

                _Name = value;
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
        /// Together with Name, Id forms the whole identity that Equals checks. Changing either on
        /// an instance held elsewhere changes how that instance compares.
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
        /// IsSelected is not part of Equals, so two entries that differ only in selection compare
        /// equal.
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
        /// The null checks use the is-null pattern because == here resolves to this operator and
        /// would recurse. Both null gives true, one null gives false, and otherwise Equals decides.
        /// For example, an entry with Id "a" and Name "Mic" equals another with the same Id and
        /// Name even if their State differs.
        /// </summary>
        public static bool operator ==(Microphone m1, Microphone m2)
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

        public static bool operator !=(Microphone m1, Microphone m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for a non-Microphone object, so
            // both cases return false.
            Microphone p = obj as Microphone;
            // This == calls the overloaded operator. When p is null, both sides are null and it
            // returns true; when p is set, the one-null branch returns false. Either way Equals is
            // not reentered.
            if (p == null)
            {
                return false;
            }

            // String equality is ordinal and case-sensitive, so "Mic" and "mic" differ, while null
            // Ids on both sides count as equal.
            return Id == p.Id && Name == p.Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
