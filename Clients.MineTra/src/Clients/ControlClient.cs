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
    /// <inheritdoc cref="IControlClient"/> 
    public class ControlClient : BaseClient, IControlClient
    {
        /// <summary>
        /// Относительный путь запроса для приостановления плагина 
        /// </summary>
        private const string UriPathApiPause = "api/v1/plugins/restaurant/pause";
        
        /// <summary>
        /// Относительный путь запроса для возобновления работы плагина 
        /// </summary>
        private const string UriPathApiResume = "api/v1/plugins/restaurant/resume";
        
        /// <summary>
        /// Относительный путь запроса для фиксации времени доставки
        /// </summary>
        private const string UriPathApiBoost = "api/v1/plugins/restaurant/boost";

        /// <summary>
        /// Относительный путь запроса для отмены фиксации времени доставки
        /// </summary>
        private const string UriPathApiUnBoost = "api/v1/plugins/restaurant/unboost";

        /// <summary>
        /// Относительный путь запроса для проверки состояния плагина в вендинге
        /// </summary>
        private const string UriPathApiStatus = "api/v1/plugins/restaurant/status";

        /// <summary>
        /// Создание нового клиента для работы с сервером
        /// </summary>
        public ControlClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null) :
            base(mineTraConfig, logger, appCache) { }

        /// <summary>
        /// Приостановить работу плагина
        /// </summary>
        public RestResponse Pause(int minutes)
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApiPause, Method = Method.Patch}
                    .AddJsonBody(new { pause_minutes = minutes });
                
                return RestClient.Execute(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while sending 'pause' request: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
        
        /// <summary>
        /// Возобновить работу плагина
        /// </summary>
        public RestResponse Resume()
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApiResume, Method = Method.Patch};
                
                return RestClient.Execute(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while sending 'resume' request: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }

        /// <summary>
        /// Зафиксировать время доставки
        /// </summary>
        public RestResponse Boost(int minutes)
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApiBoost, Method = Method.Patch}
                    .AddJsonBody(new { boost_minutes = minutes });
                
                return RestClient.Execute(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while sending 'boost' request: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
        
        /// <summary>
        /// Отменить фиксацию времени доставки
        /// </summary>
        public RestResponse UnBoost()
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApiUnBoost, Method = Method.Patch};
                
                return RestClient.Execute(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while sending 'unboost' request: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }

        /// <summary>
        /// Получить статус точки
        /// </summary>
        public RestResponse<StatusData> GetStatus()
        {
            try
            {
                var request = new RestRequest {Resource = UriPathApiStatus, Method = Method.Get};

                return RestClient.Execute<StatusData>(request, Logger);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while getting status of point: {ErrorMessage}", ex.Message);
                return new RestResponse<StatusData>(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }

        /// <summary>
        /// Проверка соединения с сервером
        /// </summary>
        public RestResponse<StatusData> CheckConnection(string server)
        {
            try
            {
                // A client of its own for the given server, so this client's server stays as configured.
                var mineTraConfig = new MineTraConfig {Server = server, Token = MineTraConfig.Token};

                return new ControlClient(mineTraConfig, Logger, AppCache).GetStatus();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while trying to connect to server {Server}: {ErrorMessage}",
                    server, ex.Message);
                return new RestResponse<StatusData>() {ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
    }
}
