/*
 * Checks the MineTra clients' own rules against a KitchenPeer, which records every request it
 * gets. Each test owns a peer, points a MineTraConfig at its Url, calls the clients, and then
 * checks both what the calls return and what reached the peer. The logger and the empty order
 * batch are the only state the tests share, and no test changes either of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Clients.MineTra.Clients;
using Clients.MineTra.Models;
using Clients.MineTra.Models.Order;
using Clients.MineTra.Models.Params;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The clients' own rules, against a loopback peer.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// A Serilog logger configured with no sinks, so the clients' log calls write nowhere and
        /// the tests depend only on return values and recorded requests.
        /// </summary>
        private static readonly ILogger Logger = new LoggerConfiguration().CreateLogger();

        /// <summary>
        /// An order batch with no orders, for tests that only ask whether a request goes out and
        /// how it is addressed, not what it carries.
        /// </summary>
        private static readonly OrdersParam NoOrders = new OrdersParam(new List<OrderSummary>(), Guid.NewGuid());

        [Fact]
        public void WithoutTokenNothingIsSentAndTheClientSaysWhy()
        {
            using (var peer = new KitchenPeer())
            {
                // A token of only a space counts as no token: each send below is expected to
                // refuse with its own not-configured message instead of calling the server.
                var config = new MineTraConfig { Server = peer.Url, Token = " " };
                var nomenclature = new NomenclatureClient(config, Logger);

                Assert.Equal("Плагин не настроен, отправка категорий не произведена",
                    nomenclature.SendCategories(new List<Category>()).ErrorMessage);
                Assert.Equal("Плагин не настроен, отправка блюд не произведена",
                    nomenclature.SendItems(new List<Item>()).ErrorMessage);
                Assert.Equal("Плагин не настроен, отправка заказов не произведена",
                    new OrdersClient(config, Logger).SendOrders(NoOrders).ErrorMessage);
                // SendPing returns nothing to check, so its refusal shows only in the empty
                // Requests below.
                new PingClient(config, Logger).SendPing();

                // None of the four calls reached the peer, so the check on the token happens in
                // the clients before any request is made.
                Assert.Empty(peer.Requests);
            }
        }

        [Fact]
        public void EveryRequestCarriesTheTokenInTheAuthorizationHeader()
        {
            using (var peer = new KitchenPeer())
            {
                var config = new MineTraConfig { Server = peer.Url, Token = "point-token" };
                var nomenclature = new NomenclatureClient(config, Logger);
                var control = new ControlClient(config, Logger);

                nomenclature.SendCategories(new List<Category>());
                nomenclature.SendItems(new List<Item>());
                new OrdersClient(config, Logger).SendOrders(NoOrders);
                new PingClient(config, Logger).SendPing();
                new SettingsClient(config, Logger).GetSettings();
                control.Pause(1);
                control.Resume();
                control.Boost(1);
                control.UnBoost();
                control.GetStatus();

                // There are ten calls and ten distinct paths, so each call reached the peer on its
                // own endpoint, and the token check below covers every one of them. The peer
                // answers 204 with no body, which is enough here because only the requests are
                // checked.
                Assert.Equal(10, peer.Requests.Select(request => request.Path).Distinct().Count());
                Assert.All(peer.Requests, request => Assert.Equal("point-token", request.Token));
            }
        }

        [Fact]
        public void SettingsAreReadAndCheckConnectionAsksTheGivenServer()
        {
            // A single reply serves both requests. Its id and update_menu_enabled fields are read
            // as settings, and its paused_for field is read as the status.
            using (var peer = new KitchenPeer { Status = HttpStatusCode.OK })
            {
                peer.Body = "{\"id\":\"host\",\"update_menu_enabled\":true,\"paused_for\":5}";

                var settings = new SettingsClient(new MineTraConfig { Server = peer.Url, Token = "t" }, Logger)
                    .GetSettings();
                // The configured server is not the peer, so the request that the peer records
                // shows that CheckConnection asks the URL it is given and not config.Server.
                var status = new ControlClient(new MineTraConfig { Server = "http://127.0.0.1:9/", Token = "t" }, Logger)
                    .CheckConnection(peer.Url);

                Assert.Equal("host", settings.Data.Id);
                Assert.True(settings.Data.UpdateMenuEnabled);
                Assert.Equal(HttpStatusCode.OK, status.StatusCode);
                Assert.Equal(5, status.Data.PausedFor);
                // The expected paths are in order, with settings first and then status, and there
                // are exactly two, so nothing else reached the peer.
                Assert.Equal(new[] { "/api/v1/plugins/settings", "/api/v1/plugins/restaurant/status" },
                    peer.Requests.Select(request => request.Path));
            }
        }
    }
}
