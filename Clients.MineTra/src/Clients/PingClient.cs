using System;
using Clients.MineTra.Base;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using Clients.General.Extensions;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.MineTra.Clients
{
    /// <inheritdoc cref="IPingClient"/> 
    public class PingClient : BaseClient, IPingClient
    {
        /// <summary>
        /// Относительный путь для отправки ping на сервер
        /// </summary>
        private const string UriPathApi = "api/v1/plugins/ping";

        /// <summary>
        /// Создание нового клиента для работы с сервером
        /// </summary>
        public PingClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null) :
            base(mineTraConfig, logger, appCache) { }

        /// <summary>
        /// Отправить ping на сервер
        /// </summary>
        public void SendPing()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(MineTraConfig.Token))
                    return;
                
                var request = new RestRequest {Resource = UriPathApi, Method = Method.Patch};
                
                RestClient.SafeExecute(request, Logger, 5, 1);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while sending ping: {ErrorMessage}", ex.Message);
            }
        }
    }
}
