using Clients.MineTra.Base;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.MineTra.Interfaces
{
    /// <summary>
    /// Интерфейс клиента для отправки ping на сервер
    /// </summary>
    public interface IPingClient
    {
        /// <summary>
        /// Отправить ping на сервер
        /// </summary>
        void SendPing();
    }
}
