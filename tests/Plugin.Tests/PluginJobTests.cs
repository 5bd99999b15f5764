/*
 * Drives each plugin job end to end through a PluginRun: the front program raises shift, order,
 * payment and cheque events, and the tests check what the plugin prints to the captured console
 * output, writes to its log file and data directory, and sends to the KitchenPeer. Every test
 * builds its own PluginRun in a using block, so the plugin starts in the constructor and the run
 * is disposed at the end. Workers taken from the PluginContext container are ticked by calling
 * Elapsed directly, while the ping is awaited with no front event at all.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Clients.MineTra.Models;
using Plugin.App.Services.Configs;
using Plugin.App.Workers;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf;
using ReactiveUI;
using Resto.Front.Api.UI;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Each job of the plugin, run from its start by the host example's front program.
    /// </summary>
    public class PluginJobTests
    {
        /// <summary>
        /// Parsed from the same constant the tests use in folder paths and request bodies, so the
        /// Guid passed to front calls and the string checks name one order.
        /// </summary>
        private static readonly Guid OrderId = Guid.Parse(PluginRun.OrderId);

        [Fact]
        public void StartRegistersWithTheFrontProgramAndDisposeUndoesIt()
        {
            using (var run = new PluginRun())
            {
                // The three Added lines are printed by the front program as the plugin registers,
                // and they match the three Removed lines counted after Dispose.
                Assert.Contains("Added payment system TestPay", run.Output);
                Assert.Contains("Added cheque-task processor TestTaskProcessor", run.Output);
                Assert.Contains("Added plug-ins menu button", run.Output);
                Assert.Contains("Order sending worker is started", run.Log);
                // No front event has been raised yet, so a ping request arriving shows that the
                // ping job starts on its own with the plugin.
                Assert.NotNull(run.Peer.WaitFor("/api/v1/plugins/ping").Path);

                // The plugin is disposed before the order and shift events are raised, so the
                // checks below show that nothing still reacts: no Order folder is written and no
                // menu items are sent.
                run.Plugin.Dispose();
                run.Front.ChangeOrder("order.json");
                run.Front.OpenShift();

                // Exactly three lines must start with Removed, one for each registration checked
                // above, so a skipped or doubled unregistration changes the count.
                Assert.Equal(3, run.Output.Split('\n').Count(line => line.StartsWith("Removed ")));
                Assert.Contains("Worker OrderSendWorker is stopped", run.Log);
                Assert.Contains("Worker PingWorker is stopped", run.Log);
                Assert.False(Directory.Exists(Path.Combine(run.DataDirectory, "Order")));
                // The second argument gives WaitFor a short wait, and a request that never came
                // yields a null Path.
                Assert.Null(run.Peer.WaitFor("/api/v1/plugins/menu/items", 1).Path);
            }
        }

        [Fact]
        public void ShiftOpenSendsTheMenuWithTheToken()
        {
            using (var run = new PluginRun())
            {
                // The menu is sent when the shift opens. Categories and items go as separate
                // requests, and each carries the group id from the run's config file as its token.
                run.Front.OpenShift();

                var categories = run.Peer.WaitFor("/api/v1/plugins/menu/categories");
                var items = run.Peer.WaitFor("/api/v1/plugins/menu/items");

                Assert.Equal(PluginRun.GroupId, categories.Token);
                Assert.Contains("\"name\":\"Пицца\"", categories.Body);
                Assert.Equal(PluginRun.GroupId, items.Token);
                Assert.Contains("\"number\":\"101\"", items.Body);
            }
        }

        [Fact]
        public void OrderChangesAreWrittenAsStatesAndDifferences()
        {
            using (var run = new PluginRun())
            {
                // The first change writes state 1. The sample file is then rewritten with amount 5
                // and changed again, which gives state 2 and a difference against state 1.
                run.Front.ChangeOrder("order.json");
                File.WriteAllText(Path.Combine(run.Folder, "order.json"),
                    File.ReadAllText(Path.Combine(run.Folder, "order.json")).Replace("\"amount\": 2", "\"amount\": 5"));
                run.Front.ChangeOrder("order.json");
                run.Front.ChangeKitchenOrder(OrderId);

                // Single requires that all states of the order land under one subfolder of Order,
                // inside which the order's own folder is named by its id.
                var orderFolder = Directory.GetDirectories(Path.Combine(run.DataDirectory, "Order"))
                                           .Single();
                var states = Directory.GetFiles(Path.Combine(orderFolder, PluginRun.OrderId, "States"))
                                      .OrderBy(file => file).ToList();
                var differences = Directory.GetFiles(Path.Combine(orderFolder, PluginRun.OrderId, "Differences"))
                                           .OrderBy(file => file).Select(File.ReadAllText).ToList();
                var kitchenStates = Directory.GetFiles(Path.Combine(run.DataDirectory, "KitchenOrder"), "*",
                    SearchOption.AllDirectories).Where(file => file.Contains("States")).ToList();

                // State file names begin with a sequence number followed by a space, so sorting
                // the paths puts 1 before 2.
                Assert.Equal(new[] { "1", "2" }, states.Select(file => Path.GetFileName(file).Split(' ')[0]));
                Assert.Contains("\"Amount\": 5", File.ReadAllText(states[1]));
                // The first difference holds the literal null because there is no earlier state.
                // The second lists both Amount and Revision as arrays.
                Assert.Equal("null", differences[0]);
                Assert.Contains("\"Amount\": [", differences[1]);
                Assert.Contains("\"Revision\": [", differences[1]);
                // The kitchen order has a single state file whose name begins with 2, and its
                // content links it to the order through BaseOrderId.
                Assert.StartsWith("2 ", Path.GetFileName(kitchenStates.Single()));
                Assert.Contains($"\"BaseOrderId\": \"{PluginRun.OrderId}\"", File.ReadAllText(kitchenStates[0]));
            }
        }

        [Fact]
        public void OrderSendWorkerSendsNewerRevisionsOnce()
        {
            using (var run = new PluginRun())
            {
                var worker = PluginContext.Container.Resolve<OrderSendWorker>();
                run.Front.ChangeOrder("order.json");

                // Two ticks with no order change between them: the second must find nothing newer
                // than revision 1 and send nothing.
                worker.Elapsed();
                worker.Elapsed();

                // Only upsert_batch requests are counted, and a single one with the order at
                // version_id 1 shows that the second tick skipped the revision already sent.
                var sent = run.Peer.Requests.Where(request => request.Path.EndsWith("upsert_batch")).ToList();
                Assert.Single(sent);
                Assert.Equal(PluginRun.GroupId, sent[0].Token);
                Assert.Contains($"\"id\":\"{PluginRun.OrderId}\",\"version_id\":1", sent[0].Body);
            }
        }

        [Fact]
        public void PingWorkerPingsWithTheToken()
        {
            using (var run = new PluginRun())
            {
                var ping = run.Peer.WaitFor("/api/v1/plugins/ping");

                Assert.Equal("PATCH", ping.Method);
                Assert.Equal(PluginRun.GroupId, ping.Token);
            }
        }

        [Fact]
        public void PaymentReachesTestPaymentProcessor()
        {
            using (var run = new PluginRun())
            {
                // The order must exist on the front before Pay. The payment then reaches the
                // registered TestPay system, whose processor logs a Call line for each step.
                run.Front.ChangeOrder("order.json");
                run.Front.Pay(OrderId, 12.5m);

                Assert.Contains("Call CollectData", run.Log);
                Assert.Contains("Call CanPaySilently", run.Log);
                Assert.Contains("Call Pay", run.Log);
            }
        }

        [Fact]
        public void ChequeReachesTestTaskProcessor()
        {
            using (var run = new PluginRun())
            {
                // Printing a cheque calls the registered task processor both before and after the
                // cheque action.
                run.Front.PrintCheque();

                Assert.Contains("Call BeforeDoCheckAction", run.Log);
                Assert.Contains("Call AfterDoCheckAction", run.Log);
            }
        }

        [Fact]
        public void SavedConfigurationHasTheGroupIdAsTokenAndLoadsBack()
        {
            using (var run = new PluginRun())
            {
                // A token typed into the saved config does not survive. The fresh service, which
                // has an empty cache, reads back the group id, so the value comes from the file
                // and not from this container's cache.
                PluginContext.Container.Resolve<MineTraConfigurationService>()
                             .Save(new MineTraConfig { Server = "http://127.0.0.1:5080/", Token = "typed" });

                var loaded = run.NewConfigurationService().Load();

                Assert.Equal("http://127.0.0.1:5080/", loaded.Server);
                Assert.Equal(PluginRun.GroupId, loaded.Token);
            }
        }

        [Fact]
        public void ConfiguratorStopTickSendsAPauseOfItsHours()
        {
            using (var run = new PluginRun())
            {
                // The view model needs a screen and a view manager, so a bare Screen and a null
                // view manager let it be built without a window.
                var viewModel = PluginContext.Container.Resolve<MineTraConfiguratorViewModel>(
                    TypedParameter.From<IScreen>(new Screen()), new TypedParameter(typeof(IViewManager), null));

                // StopHours is set before IsStopped, so the pause that is sent when IsStopped
                // changes carries 2 hours, which is 2 × 60 = 120 minutes.
                viewModel.IsUpdatingFromServer = false;
                viewModel.StopHours = 2;
                viewModel.IsStopped = true;

                Assert.Equal("{\"pause_minutes\":120}", run.Peer.WaitFor("/api/v1/plugins/restaurant/pause").Body);
            }
        }

        /// <summary>
        /// A minimal IScreen that holds only a router, which is enough for the view model's
        /// constructor.
        /// </summary>
        private sealed class Screen : IScreen
        {
            public RoutingState Router { get; } = new RoutingState();
        }
    }
}
