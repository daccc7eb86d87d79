/*
 * Declares the Prism pub/sub event types for games and the payload classes some of them carry.
 * Each event's generic argument fixes what subscribers receive: a Game, a string, an int, an FPS
 * record data object, or one of the small payload classes here. The initialized and scan
 * started/finished events use an object payload, so they carry no specific data.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Interfaces.Games.Events
{
    public class GameHidedEvent : PubSubEvent<Game>
    {
    }
    public class GameFoundEvent : PubSubEvent<Game>
    {
    }
    public class GameDeletedEvent : PubSubEvent<Game>
    {
    }
    public class GameAddedEvent : PubSubEvent<Game>
    {
    }
    public class ProcessMonitorNativeDllCrashedEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// Pairs a game with the name of the changed setting. The constructor is the only way to fill
    /// both properties at once.
    /// </summary>
    public class GameSettingChangedEventArgs
    {
        public Game Game { get; set; }
        public string PropertyName { get; set; }
        public GameSettingChangedEventArgs(Game game, string propertyName)
        {
            this.Game = game;
            this.PropertyName = propertyName;
        }
    }

    public class GameServiceInitializedEvent : PubSubEvent<object>
    {
    }

    public class GameScanStartedEvent : PubSubEvent<object>
    {
    }

    public class GameScanFinishedEvent : PubSubEvent<object>
    {
    }

    public class GameSettingChangedEvent : PubSubEvent<GameSettingChangedEventArgs>
    {
        /// <summary>
        /// This is separate from the PropertyName in each published GameSettingChangedEventArgs; a
        /// value set here stays on the event object across publishes.
        /// </summary>
        public string PropertyName { get; set; }
    }

    public class GameStartedEvent : PubSubEvent<Game>
    {
    }
    public class GameStartedFromCortexEvent : PubSubEvent<GameStartedFromCortexData>
    {
    }

    public class GameStartedFromCortexData
    {
        public string GameName { get; set; }

        public TriggerSources TriggerSource { get; set; }
    }

    /// <summary>
    /// Members take the integer values 0 to 5 in declared order, so inserting or reordering them
    /// changes those values.
    /// </summary>
    public enum TriggerSources
    {
        Systray,
        MainUI,
        MyGames,
        LaunchButton,
        MiniWindow,
        ApplicationBar
    }

    public class GameStartedFromGMSEvent : PubSubEvent<Game>
    {
    }

    public class GameAddFailedEvent : PubSubEvent<GameAddFailedInfo>
    {
    }

    public class GameAddFailedInfo
    {
        public Game Game { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class GameEndedFromGMSEvent : PubSubEvent<Game>
    {

    }
    public class GameEndedEvent : PubSubEvent<Game>
    {

    }
    public class FpsChangedEvent : PubSubEvent<int>
    {

    }
    public class FPSRecordFinishedEvent : PubSubEvent<FpsRecordData>
    {

    }
}
