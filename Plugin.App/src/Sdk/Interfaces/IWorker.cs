using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Does its work on a timer; disposing it stops the timer.
    /// </summary>
    public interface IWorker : IDisposable
    {
    }
}
