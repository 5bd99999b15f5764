/*
 * Checks the rules the plugin's jobs depend on, each test in its own PluginRun: which
 * configuration is chosen when files are missing, how failed sends to the KitchenPeer are retried
 * and reported, and how front orders become an OrderSummary. The retry tests call RetryAtOnce so
 * that the waits between attempts take no time, and they set the peer's Status so that every
 * request fails. After each file change a new configuration service is made, so its empty cache
 * forces a fresh read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Autofac;
using Clients.MineTra.Models.Order;
using Plugin.App.Workers;
using Plugin.Sdk.Wpf;
using Resto.Front.Api.Data.Brd;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The rules that the plugin's jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ConfigurationFallsBackToTheBaseFileThenToTheDefault()
        {
            using (var run = new PluginRun())
            {
                // With the run's config file deleted and no base file present, Load falls back to
                // a built-in default server, and the service reports that it is not configured.
                File.Delete(Path.Combine(run.DataDirectory, "minetra_config.xml"));
                var withoutFiles = run.NewConfigurationService();

                Assert.Equal("https://server.ru", withoutFiles.Load().Server);
                Assert.False(withoutFiles.IsConfigurated());

                // A base file on its own is enough: a new service reads its server and counts as
                // configured.
                File.WriteAllText(Path.Combine(run.DataDirectory, "base.minetra_config.xml"),
                    "<MineTraConfig><Server>http://127.0.0.1:9/</Server><Token>base</Token></MineTraConfig>");
                var withBaseFile = run.NewConfigurationService();

                Assert.Equal("http://127.0.0.1:9/", withBaseFile.Load().Server);
                Assert.True(withBaseFile.IsConfigurated());
            }
        }

        [Fact]
        public void FailedMenuSendIsRetriedThenReported()
        {
            using (var run = new PluginRun())
            {
                // RetryAtOnce is called before the shift opens so that no retry waits, and a 500
                // from the peer makes every attempt fail.
                run.RetryAtOnce();
                run.Peer.Status = HttpStatusCode.InternalServerError;
                run.Front.OpenShift();

                // The failure messages can appear after OpenShift returns, so the log is polled
                // every 50 ms for both of them, for up to 30 seconds.
                var watch = Stopwatch.StartNew();
                while (!(run.Log.Contains("Categories sending failed") && run.Log.Contains("Items sending failed"))
                       && watch.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(50);

                Assert.Contains("Categories sending failed", run.Log);
                Assert.Contains("Items sending failed", run.Log);
                // Categories and items are each attempted the same number of times before their
                // failure is logged.
                Assert.Equal(76, run.Peer.Requests.Count(request => request.Path.EndsWith("menu/categories")));
                Assert.Equal(76, run.Peer.Requests.Count(request => request.Path.EndsWith("menu/items")));
            }
        }

        [Fact]
        public void FailedOrderSendIsRetriedWarnsAndTheSameOrdersGoAgainOnTheNextTick()
        {
            using (var run = new PluginRun())
            {
                var worker = PluginContext.Container.Resolve<OrderSendWorker>();
                run.Front.ChangeOrder("order.json");

                run.RetryAtOnce();
                run.Peer.Status = HttpStatusCode.InternalServerError;
                // The first tick fails on every attempt. The second tick, with the peer answering
                // 204, must send the same order again.
                worker.Elapsed();
                run.Peer.Status = HttpStatusCode.NoContent;
                worker.Elapsed();

                var sent = run.Peer.Requests.Where(request => request.Path.EndsWith("upsert_batch")).ToList();
                // The failing tick prints a warning to the front program's output.
                Assert.Contains("Не удалось отправить данные", run.Output);
                Assert.Equal(4, sent.Count);
                // Every request carries the order at version_id 1, which shows that the failed
                // tick did not mark the revision as sent.
                Assert.All(sent, request => Assert.Contains($"\"id\":\"{PluginRun.OrderId}\",\"version_id\":1", request.Body));
            }
        }

        [Fact]
        public void OrderSummaryHasDeliveryFieldsOnlyForDeliveryOrdersAndConvertsEachItemKind()
        {
            using (var run = new PluginRun())
            {
                // ChangeOrder returns the front order it loaded, so the sample files feed
                // OrderSummary directly.
                var plain = OrderSummary.FromIikoOrder(run.Front.ChangeOrder("order.json"));
                var delivery = OrderSummary.FromIikoOrder(run.Front.ChangeOrder("delivery.json"));

                // A non-delivery order keeps an empty DeliveryId and a null address and duration.
                Assert.Equal(Guid.Empty, plain.DeliveryId);
                Assert.Null(plain.Address);
                Assert.Null(plain.Duration);
                Assert.Equal(Guid.Parse("af82b3c4-d5e6-47f8-890a-1b2c3d4e5f60"), delivery.DeliveryId);
                Assert.Equal(DeliveryStatus.Waiting, delivery.DeliveryStatus);
                Assert.Equal(TimeSpan.FromMinutes(40), delivery.Duration);
                Assert.NotNull(delivery.Address);
                // The third item has no number and an amount of 0, yet it is still converted and
                // is identified by its id.
                Assert.Equal(new[] { "101", "102", null }, plain.Items.Select(item => item.Number));
                Assert.Equal(new[] { 2m, 1m, 0m }, plain.Items.Select(item => item.Amount));
                Assert.Equal(TimeSpan.FromMinutes(12), plain.Items[0].CookingTime);
                Assert.Equal(Guid.Parse("8d6091a2-b3c4-45d6-a7e8-f90a1b2c3d4e"), plain.Items[2].Id);
            }
        }
    }
}
