/*
 * Holds the speaker, microphone and video-capture-card lists for binding, and stores the chosen
 * speaker and microphone both as an Id and as a list index. Setting an Id looks up its index,
 * setting an index copies the Id of the item there, and replacing a list re-resolves the index
 * from the stored Id. The private Update methods write the paired backing field directly, so
 * neither property re-enters the other's setter. When an index is resolved from an Id, index 0
 * doubles as the no-selection state. Equality delegates to
 * Common.Serializer.JsonHelper.PublicInstancePropertiesEqual.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Models;
using System;
using System.Linq;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class DeviceConfig : ObservableObjectBase
    {
        #region Binding Field
        private ObservableCollectionEX<Speaker> speakers = new ObservableCollectionEX<Speaker>();
        public const string SpeakersPropertyName = "Speakers";

        private ObservableCollectionEX<Microphone> _microphones = new ObservableCollectionEX<Microphone>();
        public const string MicrophonesPropertyName = "Microphones";

        private ObservableCollectionEX<Webcam> _videoCaptureCards = new ObservableCollectionEX<Webcam>();
        public const string VideoCaptureCardsPropertyName = "VideoCaptureCards";        

        public const string SelectedMicrophoneIdPropertyName = "SelectedMicrophoneId";
        private string selectedMicrophoneId;

        public const string SelectedSpeakerIdPropertyName = "SelectedSpeakerId";
        private string selectedSpeakerId;

        public const string SelectedMicrophoneIndexPropertyName = "SelectedMicrophoneIndex";
        private int selectedMicrophoneIndex;

        public const string SelectedSpeakerIndexPropertyName = "SelectedSpeakerIndex";
        private int selectedSpeakerIndex;
        #endregion
        #region Property
        public ObservableCollectionEX<Speaker> Speakers
        {
            get
            {
                return speakers;
            }
            set
            {
                if (speakers == value)
                    return;
                speakers = value;
                RaisePropertyChanged(SpeakersPropertyName);
                // Recompute the index against the new list from the remembered Id; if that speaker
                // is absent, or sits first, the index becomes 0 and the Id is cleared without an
                // Id change being raised.
                UpdateSpeakerIndex(selectedSpeakerId);
                //triggering binding again
                RaisePropertyChanged(SelectedSpeakerIndexPropertyName);
            }
        }

        public ObservableCollectionEX<Microphone> Microphones
        {
            get
            {
                return _microphones;
            }
            set
            {
                if (_microphones == value)
                    return;
                _microphones = value;
                RaisePropertyChanged(MicrophonesPropertyName);
                // Same re-resolution as for speakers: the index is recomputed from the stored
                // microphone Id, then bindings are told the index changed.
                UpdateMicrophoneIndex(selectedMicrophoneId);
                RaisePropertyChanged(SelectedMicrophoneIndexPropertyName);
            }
        }

        public ObservableCollectionEX<Webcam> VideoCaptureCards
        {
            get
            {
                return _videoCaptureCards;
            }
            set
            {
                if (_videoCaptureCards == value)
                    return;
                _videoCaptureCards = value;
                RaisePropertyChanged(VideoCaptureCardsPropertyName);
            }
        }
        
        public string SelectedMicrophoneId
        {
            get
            {
                return selectedMicrophoneId;
            }

            set
            {
                if (selectedMicrophoneId == value)
                    return;
                selectedMicrophoneId = value;
                // The index follows the Id. An unknown, null or first-position Id leaves index 0
                // and resets selectedMicrophoneId to null before the change is raised, so readers
                // see null after the event.
                UpdateMicrophoneIndex(value);
                RaisePropertyChanged(SelectedMicrophoneIdPropertyName);
            }
        }

        public string SelectedSpeakerId
        {
            get
            {
                return selectedSpeakerId;
            }

            set
            {
                if (selectedSpeakerId == value)
                    return;
                selectedSpeakerId = value;
                UpdateSpeakerIndex(value);
                RaisePropertyChanged(SelectedSpeakerIdPropertyName);
            }
        }

        public int SelectedMicrophoneIndex
        {
            get
            {
                return selectedMicrophoneIndex;
            }

            set
            {
                // Negative indexes are ignored, leaving both the index and the Id unchanged.
                if (selectedMicrophoneIndex == value || value < 0)
                    return;
                selectedMicrophoneIndex = value;
                // Unlike the Id path, index 0 here takes the Id of the first microphone. An index
                // past the end keeps the index but stores a null Id, and only the index change is
                // raised.
                UpdateMicrophoneId(value);
                RaisePropertyChanged(SelectedMicrophoneIndexPropertyName);
            }
        }

        public int SelectedSpeakerIndex
        {
            get
            {
                return selectedSpeakerIndex;
            }

            set
            {
                if (selectedSpeakerIndex == value || value < 0)
                    return;
                selectedSpeakerIndex = value;
                UpdateSpeakerId(value);
                RaisePropertyChanged(SelectedSpeakerIndexPropertyName);
            }
        }

        #endregion
        #region Method
        /// <summary>
        /// Returns true when both lists are non-null, have the same count and every old item is
        /// found in the new list. Order is ignored and multiplicity is not checked: old [a, a]
        /// against new [a, b] returns true.
        /// </summary>
        private bool CompareChildren<T>(ObservableCollectionEX<T> oldData, ObservableCollectionEX<T> newData) where T : class
        {
            if (oldData == null || newData == null)
                return false;
            if (oldData.Count != newData.Count)
                return false;
            foreach (var oldItem in oldData)
            {
                // On a class-constrained T, == is reference equality, so an equal-looking but
                // distinct instance counts as missing.
                var newItem = newData.FirstOrDefault(m => m == oldItem);
                if (newItem == null)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Maps an index to an Id without raising notifications; an index at or past Count clears
        /// the Id. Its only caller has already rejected negative indexes.
        /// </summary>
        private void UpdateSpeakerId(int index)
        {
            if (Speakers.Count <= index)
            {
                selectedSpeakerId = null;
            }
            else
            {
                selectedSpeakerId = Speakers[index].Id;
            }
        }
        private void UpdateMicrophoneId(int index)
        {
            if (Microphones.Count <= index)
            {
                selectedMicrophoneId = null;
            }
            else
            {
                selectedMicrophoneId = Microphones[index].Id;
            }
        }

        /// <summary>
        /// Resolves the stored index from an Id. Example: with speakers [s0, s1, s2], the Id of s2
        /// gives index 2 and keeps the Id, while the Id of s0, an unknown Id or null all give index
        /// 0 and clear selectedSpeakerId.
        /// </summary>
        private void UpdateSpeakerIndex(string Id)
        {
            int index = 0;

            if (Id != null)
            {
                var speaker = Speakers.FirstOrDefault(m => m.Id == Id);
                if (speaker != null)
                {
                    index = Speakers.IndexOf(speaker);
                }
                else
                {
                    index = 0;
                }
            }
            // Index 0 means no selection here, so even a real match at position 0 drops the Id.
            if (index == 0)
                selectedSpeakerId = null;
            selectedSpeakerIndex = index;
        }

        private void UpdateMicrophoneIndex(string Id)
        {
            int index = 0;
            if (Id != null)
            {
                var microphone = Microphones.FirstOrDefault(m => m.Id == Id);
                if (microphone != null)
                {
                    index = Microphones.IndexOf(microphone);
                }
                else
                {
                    index = 0;
                }
            }
            if (index == 0)
                selectedMicrophoneId = null;
            selectedMicrophoneIndex = index;
        }

        public bool IsNoneMic(Microphone value)
        {
            return (value == null || string.Equals(value.Name, "none", StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Out-of-range indexes return false, whereas the overload taking a device returns true for
        /// null.
        /// </summary>
        public bool IsNoneMic(int index)
        {
            if (index < 0 || index >= Microphones.Count)
                return false;
            var value = Microphones[index];
            return IsNoneMic(value);          
        }
        public bool IsNoneSpeaker(Speaker value)
        {
            return (value == null || string.Equals(value.Name, "none", StringComparison.InvariantCultureIgnoreCase));
        }
        public bool IsNoneSpeaker(int index)
        {
            if (index < 0 || index >= Speakers.Count)
                return false;
            var value = Speakers[index];
            return IsNoneSpeaker(value);
        }

        /// <summary>
        /// Reference identity is checked first, so two nulls compare equal; a single null gives
        /// false; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(DeviceConfig m1, DeviceConfig m2)
        {
            if (object.ReferenceEquals(m1, m2))
                return true;

            // Casting to object keeps these null checks from calling this operator again.
            if (((object)m1 == null) || ((object)m2 == null))
                return false;

            return m1.Equals(m2);
        }

        public static bool operator !=(DeviceConfig m1, DeviceConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(Object obj)
        {
            // Anything that is not a DeviceConfig, including null, is unequal; a DeviceConfig is
            // compared property by property through the JSON helper.
            if (!(obj is DeviceConfig))
                return false;
            else
                return Common.Serializer.JsonHelper.PublicInstancePropertiesEqual(this, (DeviceConfig)obj);
        }
        /// <summary>
        /// The hash comes from the base class, not from the properties that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
