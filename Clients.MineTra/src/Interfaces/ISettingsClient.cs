using Clients.MineTra.Base;
using Clients.MineTra.Models.Response;
using LazyCache;
using RestSharp;

using Serilog;

namespace Clients.MineTra.Interfaces
{
    /// <summary>
    /// Интерфейс клиента для получения Settings
    /// </summary>
    public interface ISettingsClient
    {
        /// <summary>
        /// Получить по токену точки настройки точки (хост, состояние номенклатуры)
        /// </summary>
        RestResponse<SettingsData> GetSettings();
    }
}
