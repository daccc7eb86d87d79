/*
 * These tests call the Hitbox and Twitch plugins' CallServiceMethod directly with a parameter
 * query and an empty result query, as the framework's QuerySync does, and read what the plugin
 * wrote. A PlatformLoopback server answers each REST call with a preset body and records the
 * request lines and bodies. List answers come back as a "result_count" key plus keys numbered from
 * 1. The ingest tests rank a listening port against a closed one.
 */
using System.Linq;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.StreamingWrappers;
using XSplitServicesFrameworkLib;
using Xunit;

namespace MelraZo.Tests.GameCaster
{
    /// <summary>
    /// The Hitbox and Twitch service plugins, called through their service entry as the services
    /// framework calls them (or through a wrapper and the framework), against REST answers from this
    /// machine.
    /// </summary>
    [Collection("GameCaster")]
    public class ServicePluginTests
    {
        /// <summary>
        /// Parameters alternate name and value, so an odd count throws on the missing value. The
        /// plugin gets 0 as hEvBreak.
        /// </summary>
        private static XSplitServicesQuery Call(IXSplitServicesPrivateInstance plugin, string service, string method, params string[] parameters)
        {
            var input = new XSplitServicesQuery();
            for (int i = 0; i < parameters.Length; i += 2)
            {
                input[parameters[i]] = parameters[i + 1];
            }
            // Reading a key the plugin never set throws COMException, so an assertion on an absent
            // result fails with that exception, not with a null.
            var results = new XSplitServicesQuery();
            plugin.CallServiceMethod(service, method, input, results, 0);
            return results;
        }

        [Fact]
        public void HitboxGamesAreReadIntoNumberedKeys()
        {
            using (var server = new PlatformLoopback())
            {
                server.ResponseBody = "{\"categories\":[{\"category_id\":\"7\",\"category_name\":\"Dota 2\"},{\"category_id\":\"9\",\"category_name\":\"Quake\"}]}";
                var results = Call(new global::Hitbox.XSplitService(), "hitbox", "GetGames", "query", "a b");

                Assert.Equal("2", results["result_count"]);
                Assert.Equal("9", results["category_id2"]);
                Assert.Equal("Dota 2", results["category_name1"]);
                Assert.Equal("OK", results["responseCode"]);
                // The query's space is sent as %20. After the path, Hitbox requests carry nothing,
                // while the Twitch requests carry the client id they were given.
                Assert.Equal("GET /games?q=a%20b ", server.Requests.Single());
            }
        }

        [Fact]
        public void TwitchTitleSetThroughTheWrapperReachesTheChannelThroughTheFramework()
        {
            using (var server = new PlatformLoopback())
            {
                server.ResponseBody = "{\"name\":\"caster\"}";
                var account = new TwitchAuthorizationInfo() { AccoutName = "caster", ClientId = "cid", OauthToken = "tok" };

                // This path goes through the wrapper and the framework, which loads the Twitch
                // plugin assembly beside the framework's own. Result blocks until the call
                // completes.
                var result = new TwitchWrapper().SetTitleAsync(new GameTitleInfo() { Status = "Night run", GameName = "Quake" }, account).Result;

                Assert.True(result.Result);
                Assert.Equal("PUT /kraken/channels/caster cid", server.Requests.Single());
                // Both the status and the game are form-encoded into the PUT body.
                Assert.Equal("channel[status]=Night%20run&channel[game]=Quake", server.Bodies.Single());

                // A query with only a status sends only the status.
                var answer = Call(new global::Twitch.XSplitService(), "twitch", "UpdateChannel", "access_token", "tok", "client_id", "cid", "channel_name", "caster", "status", "Day run");
                Assert.Equal("OK", answer["responseCode"]);
                // This is the second request, so its body is the last one recorded. It carries no
                // game field because the query set none.
                Assert.Equal("channel[status]=Day%20run", server.Bodies.Last());
            }
        }

        [Fact]
        public void TwitchIngestsAreReadThroughTheServiceEntry()
        {
            using (var server = new PlatformLoopback())
            {
                server.ResponseBody = "{\"ingests\":[{\"_id\":24,\"name\":\"EU: Amsterdam\",\"url_template\":\"rtmp://live-ams.example/app/{stream_key}\",\"default\":false,\"availability\":1.0}]}";
                // The service name is passed as "Twitch" here but as "twitch" elsewhere; the
                // plugin is expected to answer either way.
                var results = Call(new global::Twitch.XSplitService(), "Twitch", "GetIngestList", "client_id", "cid");

                Assert.Equal("1", results["result_count"]);
                Assert.Equal("24", results["_id1"]);
                Assert.Equal("rtmp://live-ams.example/app/{stream_key}", results["url_template1"]);
                Assert.Equal("GET /kraken/ingests cid", server.Requests.Single());
            }
        }

        [Fact]
        public void HitboxBestIngestIsTheOneThatAnswersPings()
        {
            var ports = PlatformLoopback.OpenAndClosedPorts();
            try
            {
                using (var server = new PlatformLoopback())
                {
                    // Far points at the closed port and comes first in the answer. Near points at
                    // the listening port.
                    server.ResponseBody = "[{\"ingest_location\":\"Far\",\"ingest_url\":\"rtmp://127.0.0.1:" + ports.Item2 + "/push\"},"
                        + "{\"ingest_location\":\"Near\",\"ingest_url\":\"rtmp://127.0.0.1:" + ((System.Net.IPEndPoint)ports.Item1.LocalEndpoint).Port + "/push\"}]";
                    var results = Call(new global::Hitbox.XSplitService(), "Hitbox", "GetBestIngest", "username", "caster", "authtoken", "t", "count", "2", "duration", "1000");

                    Assert.Equal("2", results["result_count"]);
                    Assert.Equal("Near", results["ingest_location1"]);
                    // Hitbox returns both ingests, reordered so that the one that answered comes
                    // first.
                    Assert.Equal("Far", results["ingest_location2"]);
                }
            }
            finally
            {
                // The listener is stopped in finally so that its port is released even when an
                // assertion fails.
                ports.Item1.Stop();
            }
        }

        [Fact]
        public void TwitchBestIngestIsTheOneThatAnswersPings()
        {
            var ports = PlatformLoopback.OpenAndClosedPorts();
            try
            {
                using (var server = new PlatformLoopback())
                {
                    // Far is marked as the default, so the test checks that reachability, not the
                    // default flag, decides the choice.
                    server.ResponseBody = "{\"ingests\":["
                        + "{\"_id\":1,\"name\":\"Far\",\"url_template\":\"rtmp://127.0.0.1:" + ports.Item2 + "/app/{stream_key}\",\"default\":true,\"availability\":1.0},"
                        + "{\"_id\":2,\"name\":\"Near\",\"url_template\":\"rtmp://127.0.0.1:" + ((System.Net.IPEndPoint)ports.Item1.LocalEndpoint).Port + "/app/{stream_key}\",\"default\":false,\"availability\":1.0}]}";
                    var results = Call(new global::Twitch.XSplitService(), "twitch", "GetBestIngest", "client_id", "cid", "duration", "1000");

                    // Unlike Hitbox, Twitch returns only one ingest: the one that answered.
                    Assert.Equal("1", results["result_count"]);
                    Assert.Equal("Near", results["name1"]);
                }
            }
            finally
            {
                ports.Item1.Stop();
            }
        }
    }
}
