/*
 * Exercises the message link between the client and the host process with no real pipe: ClientSide
 * takes the place of the host's MainViewModel and overrides SendMessageAsync, so everything the
 * host sends is caught in memory. A "Result" the host sends lands in Results; any other message is
 * logged in Requests and answered at once by feeding a reply back through HandleMessage under the
 * same Guid. Command pushes a client command into the host and waits for its result, while Sent
 * pulls the next request of a given type. FPSConfigManager.AllConfig, FPSService.Instance and
 * MainViewModel.Instance are static, so tests reset them in finally blocks, and the "GameCaster"
 * collection keeps xUnit from running these tests in parallel with others in that collection.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ixtelin.GameCaster;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Windows;
using Ixtelin.GameCaster.GamecasterViewer;
using Ixtelin.GameCaster.Host;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCaster.Host.ViewModel;
using Ixtelin.GameCasterEx;
using Xunit;

namespace MelraZo.Tests.Host
{
    /// <summary>
    /// The link between the main program (Ixtelin.GameCasterEx.Handlers's InterProcessService and handlers) and the host
    /// process (Ixtelin.GameCaster.Host). WindowMessageHelper itself names WPF types and does not load under Mono, so
    /// the host's messages are taken where they leave and reach the host's view model.
    /// </summary>
    [Collection("GameCaster")]
    public class HostLinkTests
    {
        /// <summary>
        /// Stands where the client is: every message the host sends comes here; requests are answered
        /// the way the client answers them (a "Result" with the request's Guid and a HandleResult).
        /// </summary>
        private class ClientSide : MainViewModel
        {
            /// <summary>
            /// Plays the client's handler for each host request: it gets the request type and JSON
            /// and returns the reply's Data. The default null answers every request with no data,
            /// which the refused sign-in test relies on.
            /// </summary>
            public Func<string, string, object> Answer = (type, json) => null;
            /// <summary>
            /// Every non-result message the host sends, as (type, JSON), in send order; Sent and
            /// Take remove items, so each message can be read only once.
            /// </summary>
            public readonly BlockingCollection<Tuple<string, string>> Requests = new BlockingCollection<Tuple<string, string>>();
            public readonly BlockingCollection<PipeData> Results = new BlockingCollection<PipeData>();

            /// <summary>
            /// Replaces the pipe: the type decides whether the host is answering a client command
            /// (Result) or asking the client something, which must be answered before the host's
            /// await can finish.
            /// </summary>
            protected override Task SendMessageAsync(string type, object data, Guid guid)
            {
                // Serialized once here, so both queues hold the JSON as it would cross the process
                // boundary.
                var json = JsonHelper.JsonSerialize(data);
                if (type == CommandDefines.Result)
                {
                    Results.Add(new PipeData { Type = type, Guid = guid.ToString(), DataInfo = json });
                }
                else
                {
                    // Logged before the reply is fed back, so Requests keeps the order in which
                    // the host sent its requests.
                    Requests.Add(Tuple.Create(type, json));
                    // The reply has the same shape as a HandleResult (ResultType JSON plus Data),
                    // so the host reads it as the client's answer.
                    var reply = new { ResultType = HandleResultType.JSON, Data = Answer(type, json) };
                    // The reply carries the request's Guid, which lets the host match it to its
                    // pending request; the whole round trip runs inside this call.
                    HandleMessage(new PipeData { Type = CommandDefines.Result, Guid = guid.ToString(), DataInfo = JsonHelper.JsonSerialize(reply) });
                }
                return Task.FromResult(0);
            }

            /// <summary>
            /// Sends a client command into the host as the pipe would deliver it and returns the
            /// Result the host answered with.
            /// </summary>
            public PipeData Command(string type, object data)
            {
                // A fresh Guid for each command, so its answer can be told apart from any other.
                var guid = Guid.NewGuid().ToString();
                HandleMessage(new PipeData { Type = type, Guid = guid, DataInfo = JsonHelper.JsonSerialize(data) });
                PipeData result;
                // Waits up to 10 seconds, because the host's handler may answer from another
                // thread; no answer fails the test.
                Assert.True(Results.TryTake(out result, TimeSpan.FromSeconds(10)));
                // The first result taken must carry this command's Guid; a result for some other
                // command fails the test instead of being skipped.
                Assert.Equal(guid, result.Guid);
                return result;
            }

            /// <summary>The JSON of the next message of this type the host sent.</summary>
            public string Sent(string type)
            {
                // Requests of other types are taken and dropped; the 10-second wait restarts after
                // each one, so the loop stops only when nothing arrives for 10 seconds.
                Tuple<string, string> request;
                while (Requests.TryTake(out request, TimeSpan.FromSeconds(10)))
                {
                    if (request.Item1 == type)
                    {
                        return request.Item2;
                    }
                }
                throw new TimeoutException(type + " was not sent");
            }
        }

        /// <summary>The window messages the device monitor is hooked to, delivered here by hand.</summary>
        private class DeviceMonitor : SystemManager
        {
            /// <summary>
            /// Calls the monitor's window procedure directly, as if the system had delivered the
            /// message, with the event code as its third argument.
            /// </summary>
            public void DeviceChange(DeviceEvent code)
            {
                // Required by the ref parameter; its value after the call is not checked.
                bool handled = false;
                WindowProc(IntPtr.Zero, 0x219, (IntPtr)(int)code, IntPtr.Zero, ref handled);
            }
        }

        [Fact]
        public void EveryHostRequestFindsTheClientHandlerOfThatName()
        {
            // Each public static field of CommandDefines whose name starts with "ToClient" holds a
            // request name, and that name is the contract the handler is exported under.
            var requests = typeof(CommandDefines).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name.StartsWith("ToClient")).Select(m => (string)m.GetValue(null)).ToList();
            // The catalog InterProcessService routes the host's requests through.
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(GameCasterServiceEx).Assembly)))
            {
                // MEF returns null when nothing is exported under the name and throws when more
                // than one export matches, so both a missing handler and a duplicate fail this
                // test.
                var missing = requests.Where(m => container.GetExportedValueOrDefault<IHandler>(m) == null).ToList();
                Assert.Empty(missing);
            }
        }

        [Fact]
        public void ClientCommandsGoToTheHostHandlerOfTheirNameAndAreAnsweredUnderTheirGuid()
        {
            // AllConfig is static, so it is reset to defaults first to give the commands a known
            // starting state.
            FPSConfigManager.InitlizeConfig(AllConfig.CreateDefaultConfig());
            var client = new ClientSide();
            var fps = new FPSConfig() { Color = "#112233", Position = "BottomRight" };

            var set = client.Command(CommandDefines.CommandSetConfig, new ConfigCarrier() { Config = fps, ConfigTypeName = "FPSConfig" });
            var get = client.Command(CommandDefines.CommandGetConfig, null);
            var unknown = client.Command("NoSuchCommand", null);

            Assert.Equal("#112233", FPSConfigManager.AllConfig.FPSConfig.Color);
            // The Result's Data comes back as an untyped object, so it is serialized again and
            // read as AllConfig to reach its fields.
            var config = JsonHelper.JsonDeserialize<HandleResult>(get.DataInfo).Data;
            var sent = JsonHelper.JsonDeserialize<AllConfig>(JsonHelper.JsonSerialize(config));
            Assert.Equal("#112233", sent.FPSConfig.Color);
            Assert.Equal("BottomRight", sent.FPSConfig.Position);
            // A command nobody handles is still answered, so the client does not wait for it.
            Assert.Equal("null", unknown.DataInfo);
        }

        [Fact]
        public async Task GameFocusAndDeviceChangesOfTheEngineAreSentToTheClient()
        {
            var client = new ClientSide();
            var devices = new DeviceMonitor();
            try
            {
                await client.InitlizeGameCasterAsync();
                // Hands the engine the client and the device monitor as its interfaces, so the
                // focus and device changes it reports go through ClientSide.
                FPSService.Instance.InitInterface(client, client, devices, null, client, client, client, client, client);

                // Sent skips whatever else the engine sent during start-up and returns the focus
                // message, whose JSON is the bare "false".
                await FPSService.Instance.HandleCommandAsync(7, "SetGameActivateState", "false");
                Assert.Equal("false", client.Sent(CommandDefines.ToClientGameFocusChanged));
                await FPSService.Instance.HandleCommandAsync(7, "SetGameActivateState", "true");
                Assert.Equal("true", client.Sent(CommandDefines.ToClientGameFocusChanged));

                // Set just before the device event, so reading 61 back shows the message carries
                // the current whole AllConfig.
                FPSConfigManager.AllConfig.CommonConfig.MicVolume = 61;
                devices.DeviceChange(DeviceEvent.DBT_DEVICEARRIVAL);
                var config = JsonHelper.JsonDeserialize<AllConfig>(client.Sent(CommandDefines.ToClientDeviceChanged));
                Assert.Equal(61, config.CommonConfig.MicVolume);
            }
            finally
            {
                // Cleans up the shared FPSService singleton even when an assertion fails, so the
                // next test does not inherit a started engine.
                await FPSService.Instance.CleanupAsync();
            }
        }

        [Fact]
        public async Task SpeakerAndMicrophoneChosenOnTheClientAreAppliedByTheEngine()
        {
            var client = new ClientSide();
            try
            {
                await client.InitlizeGameCasterAsync();
                var device = FPSConfigManager.AllConfig.DeviceConfig;
                // Index 0 of each list is the "None" entry; starting from index 1 with RecordMic
                // on lets the test see that choosing "None" changes them.
                device.Speakers = new ObservableCollectionEX<Speaker>(new[] { new Speaker { Id = "none", Name = "None" }, new Speaker { Id = "s", Name = "S" } });
                device.Microphones = new ObservableCollectionEX<Microphone>(new[] { new Microphone { Id = "none", Name = "None" }, new Microphone { Id = "m", Name = "M" } });
                device.SelectedSpeakerIndex = 1;
                device.SelectedMicrophoneIndex = 1;
                FPSConfigManager.AllConfig.CommonConfig.RecordMic = true;

                // The client's device page picks "None" for both; its DeviceConfig comes over whole.
                var chosen = JsonHelper.JsonDeserialize<DeviceConfig>(JsonHelper.JsonSerialize(device));
                // The JSON round trip gives a separate copy, so the edits below reach device only
                // if the command applies them.
                chosen.SelectedSpeakerIndex = 0;
                chosen.SelectedMicrophoneIndex = 0;
                client.Command(CommandDefines.CommandSetConfig, new ConfigCarrier() { Config = chosen, ConfigTypeName = "DeviceConfig" });

                Assert.Equal(0, device.SelectedSpeakerIndex);
                // Choosing "None" for the speaker turned RecordAudio off, and choosing it for the
                // microphone turned RecordMic off.
                Assert.False(FPSConfigManager.AllConfig.CommonConfig.RecordAudio);
                Assert.False(FPSConfigManager.AllConfig.CommonConfig.RecordMic);
            }
            finally
            {
                await FPSService.Instance.CleanupAsync();
            }
        }

        [Fact]
        public async Task StreamAccountsAreLoadedFromAndCheckedWithTheClient()
        {
            var client = new ClientSide();
            client.Answer = (type, json) =>
            {
                if (type == CommandDefines.ToClientStreamAuthorize)
                {
                    return new TwitchAuthorizationInfo() { AccoutName = "caster", ClientId = "id", OauthToken = "token1" };
                }
                if (type == CommandDefines.ToClientStreamAccountIsValid)
                {
                    var para = JsonHelper.JsonDeserialize<StreamAccountValidParameter>(json);
                    var info = StreamAuthorizationInfo.InputData<TwitchAuthorizationInfo>(para.Info);
                    info.OauthToken = "token2";
                    return info;
                }
                return null;
            };
            // The authorization classes send through MainViewModel.Instance, so the fake client is
            // installed there and removed in finally.
            MainViewModel.Instance = client;
            try
            {
                var twitch = new TwitchAuthorization();

                Assert.True(await twitch.Authorize(true));
                var loaded = Assert.IsType<TwitchAuthorizationInfo>(twitch.CacheInfo);
                Assert.Equal("caster", loaded.AccoutName);
                Assert.Equal("token1", loaded.OauthToken);
                // Take waits without a limit, which is fine here because requests are logged
                // synchronously before Authorize returns.
                var authorize = client.Requests.Take();
                Assert.Equal("StreamAuthorize", authorize.Item1);
                var para = JsonHelper.JsonDeserialize<StreamAuthorizeParameter>(authorize.Item2);
                Assert.Equal(StreamingPlatform.Twitch, para.Platform);
                // The true passed to Authorize shows up as IsInGame in the request.
                Assert.True(para.IsInGame);

                Assert.True(await twitch.IsValid(loaded));
                Assert.Equal("token2", ((TwitchAuthorizationInfo)twitch.CacheInfo).OauthToken);
                Assert.Equal("StreamAccountIsValid", client.Requests.Take().Item1);

                await new PandaAuthorization().Deauthorize();
                var delete = client.Requests.Take();
                Assert.Equal("StreamDeleteAccount", delete.Item1);
                // Deauthorizing sends only the platform, serialized as a bare enum value.
                Assert.Equal(StreamingPlatform.PandaTV, JsonHelper.JsonDeserialize<StreamingPlatform>(delete.Item2));
            }
            finally
            {
                MainViewModel.Instance = null;
            }
        }

        [Fact]
        public async Task SignInRefusedOrAccountInvalidOnTheClientIsRefusedOnTheHost()
        {
            // The client answers no info when its sign-in fails or the account is no longer valid.
            MainViewModel.Instance = new ClientSide();
            try
            {
                var twitch = new TwitchAuthorization();
                // A null Data reply is read as a refusal, so Authorize and IsValid both return
                // false and nothing is cached.
                Assert.False(await twitch.Authorize(false));
                Assert.False(await twitch.IsValid(new TwitchAuthorizationInfo() { AccoutName = "caster", OauthToken = "old" }));
                Assert.Null(twitch.CacheInfo);
            }
            finally
            {
                MainViewModel.Instance = null;
            }
        }
    }
}
