using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Subscribes to events of the front program; disposing it unsubscribes.
    /// </summary>
    public interface IEventsHandler : IDisposable
    {
    }
}
