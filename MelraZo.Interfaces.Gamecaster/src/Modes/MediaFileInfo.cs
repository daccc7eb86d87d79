/*
 * Describes one media file for data binding: display name, full path, creation time and game name,
 * each held in a private field and announced through BindableBase's PropertyChanged with a
 * matching name constant when it changes. VideoFileInfo extends it, and UploadingObject tells
 * videos from pictures by that runtime type.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace MelraZo.Interfaces.Gamecaster.Modes
{
    public class MediaFileInfo : BindableBase
    {
        public const string NamePropertyName = "Name";
        private string _Name;

        public const string FullPathPropertyName = "FullPath";
        private string _FullPath;

        public const string CreationTimePropertyName = "CreationTime";
        /// <summary>
        /// DateTime is a value type, so this reads DateTime.MinValue until a creation time is
        /// assigned.
        /// </summary>
        private DateTime _CreationTime;

        public const string GameNamePropertyName = "GameName";
        private string _GameName;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Unchanged values return before the store, so a no-op assignment fires no
                // PropertyChanged.
                if (_Name == value)
                {
                    return;
                }

                _Name = value;
                this.OnPropertyChanged(NamePropertyName);
            }
        }

        public string FullPath
        {
            get
            {
                return _FullPath;
            }
            set
            {
                // FullPath is the value UploadingObject hands to the share client as the file to
                // send.
                if (_FullPath == value)
                {
                    return;
                }

                _FullPath = value;
                this.OnPropertyChanged(FullPathPropertyName);
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return _CreationTime;
            }
            set
            {
                if (_CreationTime == value)
                {
                    return;
                }

                _CreationTime = value;
                this.OnPropertyChanged(CreationTimePropertyName);
            }
        }

        public string GameName
        {
            get
            {
                return _GameName;
            }
            set
            {
                if (_GameName == value)
                {
                    return;
                }

                _GameName = value;
                this.OnPropertyChanged(GameNamePropertyName);
            }
        }
    }
}
