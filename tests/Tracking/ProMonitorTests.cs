/*
 * Two monitors share a user, token and client but differ in MAC address, and talk to a controller
 * that answers every request with the same channel description. Only the other machine's use
 * raises ProOccupiedEvent on here.
 */
using System.Linq;
using RestrictionsChannel;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class ProMonitorTests
    {
        [Fact]
        public void AnotherMachineUsingProOccupiesItButOurOwnAnnouncementDoesNot()
        {
            using (var controller = new LoopbackRecorder())
            {
                controller.ResponseBody = "{\"channel\":\"pro-42\",\"auth_key\":\"a\",\"publish_key\":\"p\",\"subscribe_key\":\"s\",\"pubsub_provider\":\"pubnub\"}";
                var here = new ProMonitor();
                var there = new ProMonitor();
                here.Init("http://127.0.0.1:" + controller.Port + "/", "uuid", "token-1", "client-42", "00:11:22:33:44:55");
                there.Init("http://127.0.0.1:" + controller.Port + "/", "uuid", "token-1", "client-42", "66:77:88:99:AA:BB");
                int occupied = 0;
                here.ProOccupiedEvent += (s, e) => occupied++;

                here.UsePro().Wait();
                Assert.Equal(0, occupied);

                there.UsePro().Wait();
                Assert.Equal(1, occupied);

                // After here releases Pro, there using it again raises no further event on here.
                here.UnusePro().Wait();
                there.UsePro().Wait();
                Assert.Equal(1, occupied);
                // The first request announces the client id and MAC address, with the token as a
                // Bearer credential.
                Assert.Equal("POST /channel Bearer token-1 client_id=client-42&mac_address=00:11:22:33:44:55", controller.Requests.First());
            }
        }
    }
}
