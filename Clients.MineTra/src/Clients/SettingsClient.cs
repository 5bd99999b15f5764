using System;
using Clients.MineTra.Base;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using Clients.MineTra.Models.Response;
using Clients.General.Extensions;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.MineTra.Clients
{
    /// <inheritdoc cref="ISettingsClient"/> 
    public class SettingsClient : BaseClient, ISettingsClient
    {
        /// <summary>
        /// Относительный путь для получения настроек точки (хост, состояние номенклатуры)
        /// </summary>
        private const string UriPathApi = "api/v1/plugins/settings";

        /// <summary>
        /// Создание нового клиента для работы с сервером
        /// </summary>
        public SettingsClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null) :
            base(mineTraConfig, logger, appCache) { }

        /// <summary>
        /// Получить по токену точки настройки точки 
        /// </summary>
        public RestResponse<SettingsData> GetSettings()
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApi, Method = Method.Get};

                return RestClient.Execute<SettingsData>(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while getting settings: {ErrorMessage}", ex.Message);
                return new RestResponse<SettingsData>() {ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
    }
}
