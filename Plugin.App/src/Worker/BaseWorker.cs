using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// Calls Elapsed every interval once started, first at once when runAtStart is set; a tick that
    /// throws is logged and the timer goes on. Disposing stops the timer.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _interval;
        private readonly bool _runAtStart;
        private Timer _timer;

        protected BaseWorker(string name, TimeSpan interval, bool runAtStart, ILogger logger)
        {
            _name = name;
            _interval = interval;
            _runAtStart = runAtStart;
            Logger = logger;
        }

        protected ILogger Logger { get; }

        public abstract void Elapsed();

        public void Start()
        {
            _timer = new Timer(_ => Tick(), null, _runAtStart ? TimeSpan.Zero : _interval, _interval);
        }

        private void Tick()
        {
            try
            {
                Elapsed();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Worker {WorkerName} failed: {ErrorMessage}", _name, ex.Message);
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
            Logger.Information("Worker {WorkerName} is stopped", _name);
        }
    }
}
