/*
 * Collects the command names exchanged between the host and its client as public string constants.
 * Both directions can then refer to one spelling. Each value equals its constant name with the
 * Command or ToClient prefix removed; Result is the only one without a prefix.
 */
namespace Ixtelin.GameCaster.Host
{  
    /// <summary>
    /// These are const fields, so their values are copied into every caller at compile time. A
    /// changed value reaches only assemblies rebuilt afterwards. Spellings such as Initlize,
    /// Colsole and Ocuppy are part of the values themselves, so correcting one changes the string
    /// that is sent, not just the identifier.
    /// </summary>
    public class CommandDefines
    {
        //To host command
        public const string Result = "Result";
        /// <summary>
        /// Setup and feature-availability queries.
        /// </summary>
        public const string CommandInitlizeGameCaster = "InitlizeGameCaster"; 
        public const string CommandIsEnableGameCaster = "IsEnableGameCaster"; 
        /// <summary>
        /// Queries for configuration and for the lists of audio devices, webcams, encoders and
        /// video cards.
        /// </summary>
        public const string CommandGetConfig = "GetConfig";
        public const string CommandGetSpeakers = "GetSpeakers";
        public const string CommandGetMicrophones = "GetMicrophones";
        public const string CommandGetWebcams = "GetWebcams";
        public const string CommandGetEncoders = "GetEncoders";
        public const string CommandGetVideoCards = "GetVideoCards";
        /// <summary>
        /// Writes configuration back.
        /// </summary>
        public const string CommandSetConfig = "SetConfig";
        /// <summary>
        /// Webcam open and close, followed by applying a chosen webcam, speaker or microphone.
        /// </summary>
        public const string CommandOpenWebcam = "OpenWebcam";
        public const string CommandCloseWebcam = "CloseWebcam";
        public const string CommandApplyWebcam = "ApplyWebcam";
        public const string CommandApplySpeaker = "ApplySpeaker";
        public const string CommandApplyMicrophone = "ApplyMicrophone";
        public const string CommandOpenColsoleViewer = "OpenColsoleViewer";
        /// <summary>
        /// Account management for the current streaming account.
        /// </summary>
        public const string CommandModifyStreamingAccount = "ModifyStreamingAccount";
        public const string CommandDeleteCurrentStreamingAccount = "DeleteCurrentStreamingAccount";
        /// <summary>
        /// Hotkey handling and game-capture setup.
        /// </summary>
        public const string CommandRestoreHotKey = "RestoreHotKey";
        public const string CommandInitGameCatcher = "InitGameCatcher";
        public const string CommandEnableHotKey = "EnableHotKey";
        /// <summary>
        /// Requests to stop an active recording or stream.
        /// </summary>
        public const string CommandStopRecord = "StopRecord";
        public const string CommandStopStream = "StopStream";
        /// <summary>
        /// Forwarding of Pro-status changes and Pro-function occupation to the host.
        /// </summary>
        public const string CommandRaiseOnProStatusChanged = "RaiseOnProStatusChanged";
        public const string CommandRaiseOnProFunctionOcuppy = "RaiseOnProFunctionOcuppy";
        /// <summary>
        /// Checks, installation and help navigation for the RealSense webcam runtime.
        /// </summary>
        public const string CommandCheckWebcamRealSenseAvailable = "CheckWebcamRealSenseAvailable";
        public const string CommandInstallRealsenseRunTime = "InstallRealsenseRunTime";
        public const string CommandNavigateRealsenseQAWeb = "NavigateRealsenseQAWeb";
        public const string CommandCheckRealsenseRuntimeInstalled = "CheckRealsenseRuntimeInstalled";
        public const string CommandSetLanguageType = "SetLanguageType";
        /// <summary>
        /// Cleanup request.
        /// </summary>
        public const string CommandCleanup = "Cleanup";
      
        
        //From host command
        public const string ToClientHostAppInitlized = "HostAppInitlized";
        /// <summary>
        /// Configuration load, save and change notifications sent to the client.
        /// </summary>
        public const string ToClientLoadConfig = "LoadConfig";
        public const string ToClientSaveConfig = "SaveConfig";
        public const string ToClientConfigChanged = "ConfigChanged";
        public const string ToClientDeviceChanged = "DeviceChanged";
        /// <summary>
        /// Streaming-account requests: authorize, validate and delete.
        /// </summary>
        public const string ToClientStreamAuthorize = "StreamAuthorize";
        public const string ToClientStreamAccountIsValid = "StreamAccountIsValid";
        public const string ToClientStreamDeleteAccount = "StreamDeleteAccount";      
        /// <summary>
        /// Requests for the default BRB image and logo.
        /// </summary>
        public const string ToClientGetDefaultBRB = "GetDefaultBRB";
        public const string ToClientGetDefaultLogo = "GetDefaultLogo";
        /// <summary>
        /// Status and game-focus notifications raised while streaming, recording or switching
        /// games.
        /// </summary>
        public const string ToClientStreamingStatusChanged = "StreamingStatusChanged";
        public const string ToClientRecordingStatusChanged = "RecordingStatusChanged";
        public const string ToClientGameFocusChanged = "GameFocusChanged";
        public const string ToClientGameChanged = "GameChanged";
        /// <summary>
        /// Pro-function release and occupation, activation info and the upgrade prompt.
        /// </summary>
        public const string ToClientReleaseProFunction = "ReleaseProFunction";
        public const string ToClientOcuppyProFuncion = "OcuppyProFuncion";
        public const string ToClientGetActivationInfo = "GetActivationInfo";
        public const string ToClientShowUpgradToPro = "ShowUpgradToPro";
        public const string ToClientGetGameName = "GetGameName";
        /// <summary>
        /// Share-service login state and text sharing.
        /// </summary>
        public const string ToClientShareServiceIsLogin = "ShareServiceIsLogin";
        public const string ToClientShareServiceLogin = "ShareServiceLogin";
        public const string ToClientShareServiceLogout = "ShareServiceLogout";
        public const string ToClientShareServiceShareText = "ShareServiceShareText";
        /// <summary>
        /// Capture and start/stop events for recording and streaming.
        /// </summary>
        public const string ToClientBigDataCaptureImage = "BigDataCaptureImage";
        public const string ToClientBigDataStartRecording = "BigDataStartRecording";
        public const string ToClientBigDataStartStreaming = "BigDataStartStreaming";
        public const string ToClientBigDataStopRecording = "BigDataStopRecording";
        public const string ToClientBigDataStopStreaming = "BigDataStopStreaming";
        /// <summary>
        /// Request for localized text.
        /// </summary>
        public const string ToClientGetLanguageText = "GetLanguageText";
        
    }
}
