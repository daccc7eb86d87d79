/*
 * Gives each client command its own handler class. The class is found through its MEF export,
 * whose contract name is the command string. MainViewModel.HandleMessage looks the handler up by
 * the message type and sends the returned HandleResult back. Each handler deserializes the JSON
 * payload to whatever it needs: a bool, a long, a string, a config carrier or a parameter object.
 * Handlers that change the engine's config mostly follow up with NotifyConfigChangedAsync, so the
 * client receives the whole config. Every handler here returns Success; HandleMessage turns an
 * exception thrown from one into a Failure result.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.ViewModel;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Host.Handlers
{
    // The host's handlers of the commands the client (Ixtelin.GameCasterEx.Handlers InterProcessService) sends. Each export
    // carries the command as its contract name; the answer goes back as the "Result" message.

    [Export(CommandDefines.CommandInitlizeGameCaster, typeof(IHandler))]
    internal class InitlizeGameCaster : BaseHandler
    {
        /// <summary>
        /// Starts the engine. MainViewModel.InitlizeGameCasterAsync also hooks the engine's status,
        /// game and device events, and these are then passed on to the client.
        /// </summary>
        public override async Task<HandleResult> HandleAsync(string data)
        {
            await MainViewModel.Instance.InitlizeGameCasterAsync();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandIsEnableGameCaster, typeof(IHandler))]
    internal class IsEnableGameCaster : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // Data is a JSON bool. The engine's result goes back as Data, but only after the
            // client has been sent the new config.
            var isEnable = JsonHelper.JsonDeserialize<bool>(data);
            var result = await FPSService.Instance.EnableGamecastAsync(isEnable, false);
            await MainViewModel.Instance.NotifyConfigChangedAsync();
            return new HandleResult(HandleResultType.Success, result);
        }
    }

    [Export(CommandDefines.CommandGetConfig, typeof(IHandler))]
    internal class GetConfig : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Data is the engine's live config object itself, not a copy made here.
            return new HandleResult(HandleResultType.Success, FPSConfigManager.AllConfig);
        }
    }

    /// <summary>
    /// A config (one section in a ConfigCarrier) changed on the client is copied into the engine's.
    /// </summary>
    [Export(CommandDefines.CommandSetConfig, typeof(IHandler))]
    internal class SetConfig : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Data is a serialized ConfigCarrier holding one changed section. No config notice
            // goes back to the client for this change.
            var carrier = JsonHelper.JsonDeserialize<ConfigCarrier>(data);
            InGameProxy.Instance.IputData(carrier);
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandGetEncoders, typeof(IHandler))]
    internal class GetEncoders : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            return new HandleResult(HandleResultType.Success, await FPSService.Instance.GetEncoderListAsync());
        }
    }

    [Export(CommandDefines.CommandOpenWebcam, typeof(IHandler))]
    internal class OpenWebcam : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // The window handle arrives as a JSON number and is read as a long. new IntPtr(long)
            // throws in a 32-bit process when the value doesn't fit, and the caller turns that
            // into Failure.
            var handle = JsonHelper.JsonDeserialize<long>(data);
            return new HandleResult(HandleResultType.Success, await FPSService.Instance.OpenWebcamOutGameAsync(new IntPtr(handle)));
        }
    }

    [Export(CommandDefines.CommandCloseWebcam, typeof(IHandler))]
    internal class CloseWebcam : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            await FPSService.Instance.CloseWebcamAsync();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandOpenColsoleViewer, typeof(IHandler))]
    internal class OpenColsoleViewer : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // Empty or null data passes a null input type to the engine. Otherwise the data is
            // read as a JSON string.
            var inputType = string.IsNullOrEmpty(data) ? null : JsonHelper.JsonDeserialize<string>(data);
            await FPSService.Instance.OpenConsoleViewer(inputType);
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    /// <summary>
    /// The client signed in; the account becomes the engine's current streaming account.
    /// </summary>
    [Export(CommandDefines.CommandModifyStreamingAccount, typeof(IHandler))]
    internal class ModifyStreamingAccount : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // A JSON null payload leaves para null, so reading its members throws and
            // HandleMessage answers Failure.
            var para = JsonHelper.JsonDeserialize<ModifyStreamingAccountParameter>(data);
            FPSConfigManager.ModifyStreamingAccount(para.Name, para.Platform, para.Info);
            await MainViewModel.Instance.NotifyConfigChangedAsync();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandDeleteCurrentStreamingAccount, typeof(IHandler))]
    internal class DeleteCurrentStreamingAccount : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // The current account is deleted first, and then the client receives the config
            // without it.
            await FPSService.Instance.DeleteCurrentStreamingAccountAsync();
            await MainViewModel.Instance.NotifyConfigChangedAsync();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandRestoreHotKey, typeof(IHandler))]
    internal class RestoreHotKey : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // Passes the live config to the static restore routine, then sends the whole config to
            // the client.
            AllConfig.RestoreHotkeyConfig(FPSConfigManager.AllConfig);
            await MainViewModel.Instance.NotifyConfigChangedAsync();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandInitGameCatcher, typeof(IHandler))]
    internal class InitGameCatcher : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // Success is returned only after the engine's call completes.
            await FPSService.Instance.InitGameCatcher();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandStopRecord, typeof(IHandler))]
    internal class StopRecord : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // The engine's stop result goes back as Data, with the trigger given as System.
            return new HandleResult(HandleResultType.Success, await FPSService.Instance.StopRecordingAsync(TriggerType.System));
        }
    }

    [Export(CommandDefines.CommandStopStream, typeof(IHandler))]
    internal class StopStream : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // As with StopRecord, the result goes back as Data with a System trigger. The second
            // argument is passed as null.
            return new HandleResult(HandleResultType.Success, await FPSService.Instance.StopStreamingAsync(TriggerType.System, null));
        }
    }

    [Export(CommandDefines.CommandRaiseOnProStatusChanged, typeof(IHandler))]
    internal class RaiseOnProStatusChanged : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Raises the view model's event in this process, on the thread-pool thread that runs
            // the handler. The client gets nothing back but Success.
            MainViewModel.Instance.RaiseOnProStatusChanged();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandRaiseOnProFunctionOcuppy, typeof(IHandler))]
    internal class RaiseOnProFunctionOcuppy : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Same as RaiseOnProStatusChanged, but raises the other event.
            MainViewModel.Instance.RaiseOnProFunctionOcuppy();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandCheckWebcamRealSenseAvailable, typeof(IHandler))]
    internal class CheckWebcamRealSenseAvailable : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // The engine's availability check is awaited, and its answer goes back as Data.
            return new HandleResult(HandleResultType.Success, await FPSService.Instance.CheckWebcamRealSenseAvailable());
        }
    }

    [Export(CommandDefines.CommandInstallRealsenseRunTime, typeof(IHandler))]
    internal class InstallRealsenseRunTime : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Success is returned as soon as the call returns; the handler waits for nothing
            // beyond it.
            FPSService.Instance.InstallRealsenseRunTime();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandNavigateRealsenseQAWeb, typeof(IHandler))]
    internal class NavigateRealsenseQAWeb : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // Like InstallRealsenseRunTime, this returns Success once the call returns.
            FPSService.Instance.NavigateRealsenseQAWeb();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    [Export(CommandDefines.CommandCheckRealsenseRuntimeInstalled, typeof(IHandler))]
    internal class CheckRealsenseRuntimeInstalled : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            // A synchronous check whose value goes back as Data.
            return new HandleResult(HandleResultType.Success, FPSService.Instance.CheckRealsenseRuntimeInstalled());
        }
    }

    [Export(CommandDefines.CommandSetLanguageType, typeof(IHandler))]
    internal class SetLanguageType : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            // The language is written into the live config first, and then the console viewer is
            // updated. Unlike the other config changes, no config notice goes to the client.
            FPSConfigManager.AllConfig.CommonConfig.LanguageType = JsonHelper.JsonDeserialize<LanguageType>(data);
            await FPSService.Instance.SetConsoleViewerLanguage();
            return new HandleResult(HandleResultType.Success, null);
        }
    }

    /// <summary>
    /// The client is done with the engine: the host closes, which cleans the engine up.
    /// </summary>
    [Export(CommandDefines.CommandCleanup, typeof(IHandler))]
    internal class Cleanup : BaseHandler
    {
        /// <summary>
        /// CloseHost only posts the close to the dispatcher and returns, so this handler returns
        /// Success without waiting for the host to close.
        /// </summary>
        protected override HandleResult HandleSync(string data)
        {
            MainViewModel.Instance.CloseHost();
            return new HandleResult(HandleResultType.Success, null);
        }
    }
}
