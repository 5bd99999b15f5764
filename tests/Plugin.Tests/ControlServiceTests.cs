/*
 * Tests how ControlService maps the kitchen server's paused_for and boosted_for to a PointStatus
 * with minutes, and which PATCH request SetStatus sends for each change. The first test resolves
 * the service from the plug-in's container inside a PluginRun, so it goes through the plug-in's
 * own wiring. The other tests build the service directly on their own KitchenPeer through Service.
 * The third argument to SetStatus is the status being left, and it decides between resume and
 * unboost.
 */
using System.Linq;
using System.Net;
using Autofac;
using Clients.MineTra.Clients;
using Clients.MineTra.Models;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.Sdk.Wpf;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// ControlService with ControlClient: the point's status and its pause and boost.
    /// </summary>
    public class ControlServiceTests
    {
        private static readonly ILogger Logger = new LoggerConfiguration().CreateLogger();

        [Fact]
        public void StatusIsReadAndPauseResumeBoostUnboostAreSent()
        {
            // The container's ControlClient talks to run.Peer, so the requests made through the
            // resolved service show up there.
            using (var run = new PluginRun())
            {
                run.Peer.Status = HttpStatusCode.OK;
                run.Peer.Body = "{\"paused_for\":90,\"boosted_for\":0}";
                var service = PluginContext.Container.Resolve<IControlService>();

                // paused_for 90 with boosted_for 0 is read as Stopped for 90 minutes.
                Assert.Equal((PointStatus.Stopped, 90), service.GetStatus());

                service.SetStatus(PointStatus.Stopped, 120);
                // Going to Normal from Stopped sends resume, and going to Normal from Boosted
                // sends unboost. The minutes argument is not part of either request.
                service.SetStatus(PointStatus.Normal, 0, PointStatus.Stopped);
                service.SetStatus(PointStatus.Boosted, 60);
                service.SetStatus(PointStatus.Normal, 0, PointStatus.Boosted);

                // Only restaurant paths are kept, because the plug-in run may also send other
                // requests to the peer. Substring(27) cuts off "/api/v1/plugins/restaurant/",
                // which is 27 characters long, so "/api/v1/plugins/restaurant/pause" becomes
                // "pause". A request with no body leaves a trailing space, as in "PATCH resume ".
                var sent = run.Peer.Requests.Where(request => request.Path.StartsWith("/api/v1/plugins/restaurant/"))
                              .Select(request => $"{request.Method} {request.Path.Substring(27)} {request.Body}");
                Assert.Equal(new[]
                {
                    "GET status ", "PATCH pause {\"pause_minutes\":120}", "PATCH resume ",
                    "PATCH boost {\"boost_minutes\":60}", "PATCH unboost "
                }, sent);
            }
        }

        /// <summary>
        /// The cases show that a pause wins over a boost (30 and 45 give Stopped for 30), that both
        /// at 0 give Normal, and that a reply other than OK gives Unconfigured with 0 minutes
        /// whatever the body holds.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, 30, 0, PointStatus.Stopped, 30)]
        [InlineData(HttpStatusCode.OK, 0, 45, PointStatus.Boosted, 45)]
        [InlineData(HttpStatusCode.OK, 30, 45, PointStatus.Stopped, 30)]
        [InlineData(HttpStatusCode.OK, 0, 0, PointStatus.Normal, 0)]
        [InlineData(HttpStatusCode.InternalServerError, 30, 0, PointStatus.Unconfigured, 0)]
        public void StatusFollowsTheReply(HttpStatusCode reply, int pausedFor, int boostedFor, PointStatus point,
            int minutes)
        {
            using (var peer = new KitchenPeer { Status = reply })
            {
                peer.Body = $"{{\"paused_for\":{pausedFor},\"boosted_for\":{boostedFor}}}";

                Assert.Equal((point, minutes), Service(peer).GetStatus());
            }
        }

        [Fact]
        public void NormalFromNormalSendsNothing()
        {
            using (var peer = new KitchenPeer())
            {
                // The previous and new status are both Normal, so no request is made and the 60
                // minutes go unused.
                Service(peer).SetStatus(PointStatus.Normal, 60, PointStatus.Normal);

                Assert.Empty(peer.Requests);
            }
        }

        /// <summary>
        /// Builds the service without the container, on a client pointed at the given peer with a
        /// token that is not blank.
        /// </summary>
        private static ControlService Service(KitchenPeer peer)
        {
            return new ControlService(new ControlClient(new MineTraConfig { Server = peer.Url, Token = "t" }, Logger),
                Logger);
        }
    }
}
