/*
 * Holds the bindable display and launch state of one entry in the games list, raising change
 * notifications through BindableBase. An item is built either from a library Game, whose values
 * ChangeSetting copies in and can copy again later to refresh the item, or from a deals Game,
 * which fills in only the name, a default cover and the platform. The Cover can be replaced, or
 * mutated in place through the UpdateDefaultCover methods; those methods raise the Cover change
 * themselves because they do not go through the setter.
 */
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Models;
using System;
using Microsoft.Practices.Prism.Mvvm;

namespace MelraZo.Modules.Games.ViewModels
{
    public class GameItem : BindableBase
    {
        #region Fields
        
        /// <summary>
        /// Holds whichever game object built or last refreshed the item: a library Game or a deals
        /// Game.
        /// </summary>
        private object source;
        private string name;
        private object platform;
        private TimeSpan totalPlayedTime = TimeSpan.Zero;
        /// <summary>
        /// MinValue stands for "never played" until ChangeSetting copies a real value in.
        /// </summary>
        private DateTime lastPlayedTime = DateTime.MinValue;
        private bool isFavorited;
        private bool launchEnabled;

        private bool overlaySupported;
        private bool isOverlayOn;

        private GameCover cover;

        private string launchPath;
        private string workDirectory;
        private string launchParams;
        #endregion

        #region Properties
        public string Name
        {
            get { return name; }
            set
            {
                // The setters compare before assigning, so setting an unchanged value raises no
                // notification.
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public object Platform
        {
            get { return platform; }
            // Private setters: these values come only from the constructors and ChangeSetting.
            private set
            {
                if (value != platform)
                {
                    platform = value;
                    OnPropertyChanged("Platform");
                }
            }
        }

        public TimeSpan TotalPlayedTime
        {
            get { return totalPlayedTime; }
            private set
            {
                if (value != totalPlayedTime)
                {
                    totalPlayedTime = value;
                    OnPropertyChanged("TotalPlayedTime");
                }
            }
        }

        public DateTime LastPlayedTime
        {
            get { return lastPlayedTime; }
            private set
            {
                if (value != lastPlayedTime)
                {
                    lastPlayedTime = value;
                    OnPropertyChanged("LastPlayedTime");
                }
            }
        }

        public bool IsFavorited
        {
            get { return isFavorited; }
            private set
            {
                if (value != isFavorited)
                {
                    isFavorited = value;
                    OnPropertyChanged("IsFavorited");
                }
            }
        }

        public bool LaunchEnabled
        {
            get { return launchEnabled; }
            // Raises no change notification. ChangeSetting sets it to true; items built from a
            // deals Game keep the default false.
            set { this.launchEnabled = value; }
        }

        public bool OverlaySupported
        {
            get { return overlaySupported; }
            private set
            {
                if (overlaySupported != value)
                {
                    overlaySupported = value;
                    OnPropertyChanged("OverlaySupported");
                }
            }
        }

        public bool IsOverlayON
        {
            get { return isOverlayOn; }
            set
            {
                if (isOverlayOn != value)
                {
                        isOverlayOn = value;
                        OnPropertyChanged("IsOverlayON");
                    
                }
            }
        }

        public GameCover Cover
        {
            get { return cover; }
            set { 
                // Null is ignored, so the existing cover is kept rather than cleared.
                if(value == null)
                {
                    return;
                }
                cover = value;
                OnPropertyChanged("Cover");
            }
        }

        public string LaunchPath
        {
            get { return launchPath; }
            set
            {
                if (value != launchPath)
                {
                    launchPath = value;
                    OnPropertyChanged("LaunchPath");
                }
            }
        }

        public string WorkDirectory
        {
            get { return workDirectory; }
            set
            {
                if (value != workDirectory)
                {
                    workDirectory = value;
                    OnPropertyChanged("WorkDirectory");
                }
            }
        }

        public string LaunchParams 
        {   get { return launchParams; }
            set{

                if (launchParams != value)
                {
                    launchParams = value;
            OnPropertyChanged("LaunchParams");
                }
            }
        }

        public const string MinutelyZSilverRatePropertyName = "MinutelyZSilverRate";
        private double _minutelyZSilverRate = 0.0;
        public double MinutelyZSilverRate
        {
            get
            {
                return _minutelyZSilverRate;
            }
            set
            {
                // An exact double comparison decides whether a notification is raised.
                if (_minutelyZSilverRate == value)
                {
                    return;
                }

                _minutelyZSilverRate = value;
                OnPropertyChanged(MinutelyZSilverRatePropertyName);
            }
        }

        public const string ShowZSilverDoubleFlagPropertyName = "ShowZSilverDoubleFlag";
        private bool _showZSilverDoubleFlag = false;
        public bool ShowZSilverDoubleFlag
        {
            get
            {
                return _showZSilverDoubleFlag;
            }
            set
            {
                if (_showZSilverDoubleFlag == value)
                {
                    return;
                }

                _showZSilverDoubleFlag = value;
                 OnPropertyChanged(ShowZSilverDoubleFlagPropertyName);
            }
        }

        public const string ShowZSilverFeaturedFlagPropertyName = "ShowZSilverFeaturedFlag";
        private bool _showZSilverFeaturedFlag = false;
        public bool ShowZSilverFeaturedFlag
        {
            get
            {
                return _showZSilverFeaturedFlag;
            }
            set
            {
                if (_showZSilverFeaturedFlag == value)
                {
                    return;
                }

                _showZSilverFeaturedFlag = value;
                OnPropertyChanged(ShowZSilverFeaturedFlagPropertyName);
            }
        }

        public const string ShowZsilverLabelPropertyName = "ShowZsilverLabel";
        private bool _showZsilverLabel = false;
        public bool ShowZsilverLabel
        {
            get
            {
                return _showZsilverLabel;
            }
            set
            {
                if (_showZsilverLabel == value)
                {
                    return;
                }

                _showZsilverLabel = value;
                 OnPropertyChanged(ShowZsilverLabelPropertyName);
            }
        }

        public const string GamepadSupportedPropertyName = "GamepadSupported";
        private bool _gamepadSupported = false;
        public bool GamepadSupported
        {
            get
            {
                return _gamepadSupported;
            }
            set
            {
                if (_gamepadSupported == value)
                {
                    return;
                }

                _gamepadSupported = value;
                OnPropertyChanged(GamepadSupportedPropertyName);
            }
        }


        public const string IsRunningPropertyName = "IsRunning";
        private bool _isRunning = false;
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                if (_isRunning == value)
                {
                    return;
                }

                _isRunning = value;
                OnPropertyChanged(IsRunningPropertyName);
            }
        }


        #endregion

        #region Source
        /// <summary>
        /// Raises no notification and is not shown directly; it keeps a reference to the backing
        /// game.
        /// </summary>
        public object Source { get { return source; } set { source = value; } }
        #endregion

        #region Constructor

        public GameItem(Game game)
        {
            // Every value of a library game goes through ChangeSetting, so constructing an item
            // and refreshing it share one path.
            ChangeSetting(game);
        }

        public GameItem(MelraZo.Interfaces.Deals.Modes.Game game)
        {
            // A deals game gives only a name, a platform taken from its BestDeal, and a blank
            // DefaultCover. The launch fields stay null.
            Source = game;
            Name = game.Name;
            Cover = new GameCover();
            Cover.CoverType = GameCoverTypes.DefaultCover;
            Platform = game.BestDeal.Platform;
        }

        #endregion Constructor

        #region Method


        /// <summary>
        /// Copies a library Game into the item. Each property setter raises a change only when its
        /// value differs, so calling this again to refresh a bound item notifies only what changed.
        /// </summary>
        public void ChangeSetting(Game game)
        {
            try
            {
                Source = game;
                // NickName wins when it is set. Example: with NickName "" and Name "Foo", the item
                // shows "Foo".
                if (!string.IsNullOrEmpty(game.NickName))
                {
                    Name = game.NickName;
                }
                else
                {
                    Name = game.Name;
                }

                Platform = game.Platform;

                TotalPlayedTime = game.TotalPlayedTime;
                LastPlayedTime = game.LastPlayedTime;
                IsFavorited = game.IsFavorited;
                // Library games are always marked launchable here.
                LaunchEnabled = true;
                OverlaySupported = game.OverlaySupported;
                IsOverlayON = game.IsOverlayON;
                ShowZsilverLabel = game.ShowZsilverLabel;
                MinutelyZSilverRate = game.MinutelyZSilverRate;
                ShowZSilverDoubleFlag = game.ShowZSilverDoubleFlag;
                ShowZSilverFeaturedFlag = game.ShowZSilverFeaturedFlag;

                // If the game has no cover, the item keeps its current one.
                if (game.Cover != null)
                {
                    // The cover is replaced only when the current one is null, or when its type,
                    // CustomCover, DefaultCover or background differs. This avoids a Cover
                    // notification when nothing visible has changed.
                    if (cover == null || cover.CoverType != game.Cover.CoverType ||
                        cover.CustomCover != game.Cover.CustomCover ||
                         cover.DefaultCover != game.Cover.DefaultCover ||
                        (cover.IconBackground != null && game.Cover.IconBackground != null && !cover.IconBackground.ToString().Equals(game.Cover.IconBackground.ToString())) ||
                        (cover.IconBackground == null && game.Cover.IconBackground != null))
                    {
                        // The item stores the result of Clone rather than the game's own cover
                        // object.
                        Cover = game.Cover.Clone();
                    }
                }

                // Assigned straight to the field, so no LaunchParams change is raised, unlike the
                // other launch fields below.
                launchParams = game.LaunchParams;
                LaunchPath = game.LaunchPath;
                WorkDirectory = game.WorkDirectory;

                GamepadSupported = game.GamepadSupported;
                IsRunning = game.IsRunning;
            }
            catch(Exception e)
            {
                // A failure partway through leaves the properties assigned before it with their
                // new values.
                LogService.Error("Change gameitem setting failed:" + e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// A null cover is ignored. The item stores gamecover.Clone() rather than the object passed
        /// in.
        /// </summary>
        public void UpdateCover(GameCover gamecover)
        {
            if (gamecover != null)
            {
                Cover = gamecover.Clone();
            }
        }

        /// <summary>
        /// For callers that changed Cover in place and need bindings to refresh.
        /// </summary>
        public void RaiseCoverChangedEvent()
        {
            OnPropertyChanged("Cover");
        }

        public void UpdateDefaultCover(string filePath)
        {
            // Nothing changes when the file does not exist. Otherwise the existing cover is
            // mutated, so the notification is raised by hand.
            if (System.IO.File.Exists(filePath))
            {
                Cover.CoverType = GameCoverTypes.DefaultCover;
                Cover.DefaultCover = filePath;
                OnPropertyChanged("Cover");
            }


        }

        /// <summary>
        /// No check is made here. The bitmap is stored on the existing cover, and a Cover change is
        /// raised for bindings.
        /// </summary>
        public void UpdateDefaultCover(System.Windows.Media.Imaging.BitmapSource source)
        {

            Cover.CoverType = GameCoverTypes.DefaultCover;
            Cover.DefaultCoverSource = source;
            OnPropertyChanged("Cover");
        }
        #endregion Method
    }
}
