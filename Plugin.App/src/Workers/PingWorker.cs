/*
 * Sends a ping every five minutes, taking the ping client from the container on each tick and
 * sending on a thread-pool task so the tick returns at once.
 */
using Awesome.Worker.Base;

using System;
using System.Threading.Tasks;

using Serilog;
using Autofac;

using Clients.MineTra.Interfaces;

using Plugin.Sdk.Wpf;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Extensions;


namespace Plugin.App.Workers
{
    [Precreation]
    public class PingWorker : BaseWorker, IWorker
    {
        public PingWorker(ILogger logger, IPingClient pingClient)

            : base(nameof(PingWorker), TimeSpan.FromMinutes(5), true, logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            // Nothing awaits this task, so the tick does not wait for the network call and does
            // not see any exception it throws.
            Task.Run(() =>
            {
                PluginContext.Container.Resolve<IPingClient>().SendPing();
            });
        }
    }
}
