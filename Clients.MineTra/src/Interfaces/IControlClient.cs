using Clients.MineTra.Base;
using Clients.MineTra.Models.Response;
using LazyCache;
using RestSharp;

using Serilog;

namespace Clients.MineTra.Interfaces
{
    /// <summary>
    /// Интерфейс клиента для управления плагином (пауза, возобновление работы, фиксация тайминга)
    /// </summary>
    public interface IControlClient
    {
        /// <summary>
        /// Зафиксировать время доставки на период времени в минутах
        /// </summary>
        RestResponse Boost(int minutes);

        /// <summary>
        /// Приостановить работу плагина на период времени в минутах
        /// </summary>
        RestResponse Pause(int minutes);
        
        /// <summary>
        /// Возобновить работу плагина
        /// </summary>
        RestResponse Resume();

        /// <summary>
        /// Отменить фиксацию времени доставки
        /// </summary>
        RestResponse UnBoost();

        /// <summary>
        /// Запросить статус точки
        /// </summary>
        RestResponse<StatusData> GetStatus();

        /// <summary>
        /// Проверить состояние соединения с сервером
        /// </summary>
        RestResponse<StatusData> CheckConnection(string server);
    }
}
