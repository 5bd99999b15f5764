/*
 * Shared setup for the server clients. Each derived client builds one RestClient bound to the
 * configured server, with a 20-second timeout, Newtonsoft JSON and the token Authenticator. The
 * config, logger and cache are set once here and read by the subclasses.
 */
using System;
using Clients.MineTra.Models;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.MineTra.Base
{
    /// <summary>
    /// Базовый клиент для работы с серверами MineTra
    /// </summary>
    public abstract class BaseClient
    {
        /// <summary>
        /// RestClient
        /// </summary>
        public RestClient RestClient { get; private set; }
        
        /// <summary>
        /// Конфигурация плагина
        /// </summary>
        public MineTraConfig MineTraConfig { get; private set; }

        /// <summary>
        /// Логгер для логирования шагов работы
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Кэш хранилище
        /// </summary>
        public IAppCache AppCache { get; private set; }

        protected BaseClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null)
        {
            MineTraConfig = mineTraConfig;
            Logger = logger;
            // With no cache given, each client gets its own CachingService, so nothing is cached
            // across clients unless one cache is passed to all of them.
            AppCache = appCache ?? new CachingService();

            // This switches off Nagle for every ServicePointManager connection in the process, not
            // just this client, and each construction sets it again.
            System.Net.ServicePointManager.UseNagleAlgorithm = false;
            
            // Server must be an absolute URI, or new Uri throws out of the constructor. 20 s gives
            // MaxTimeout = 20000 ms.
            var options = new RestClientOptions()
            {
                BaseUrl = new Uri(MineTraConfig.Server),
                MaxTimeout = (int) TimeSpan.FromSeconds(20).TotalMilliseconds,
            };
            
            RestClient = new RestClient(options)
            {
                Authenticator = new Authenticator(mineTraConfig, Logger),
            };

            // Newtonsoft is needed so the models' JsonProperty snake_case names reach the wire.
            RestClient.UseNewtonsoftJson();
        }
    }
}
