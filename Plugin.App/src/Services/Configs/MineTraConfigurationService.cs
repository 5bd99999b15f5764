/*
 * A typed configuration for the MineTra client, built on BaseConfigurationService. On every save
 * it stamps Token with the id of the terminals group looked up by the host terminal's id.
 * IsConfigurated counts a non-null Token as configured.
 */
using System;
using Clients.MineTra.Models;
using LazyCache;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs
{
    /// <summary>
    /// Config is kept in minetra_config.xml, with base.minetra_config.xml as the base file;
    /// loading and caching are done by the base class.
    /// </summary>
    public sealed class MineTraConfigurationService : BaseConfigurationService<MineTraConfig>
    {
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;
        public MineTraConfigurationService(
            IPluginIntegrationService integrationService,
            IAppCache appCache,
            IOperationService operationService,
            ILogger logger
            ) : base(integrationService, appCache, logger)
        {
            _operationService = operationService;
            _logger = logger;
        }

        protected override string BaseConfigFileName => "base.minetra_config.xml";
        protected override string ConfigFileName => "minetra_config.xml";
    
        private string GetTerminalId()
        {
            try
            {
                // If either lookup throws, the error is logged and the text of Guid.Empty is
                // returned, so Save always has a non-null string to store.
                return _operationService.GetTerminalsGroupById(_operationService.GetHostTerminal().Id)
                                        .Id.ToString();
            }
            catch (Exception ex)
            {
                _logger.Error(ex,"Failed to get host terminal id: {ErrorMessage}", ex.Message);
                return Guid.Empty.ToString();
            }
        }
        
        public override MineTraConfig Load()
        {
            return base.Load();
        }

        public override void Save(MineTraConfig config)
        {
            // Any Token set by the caller is overwritten before the base class saves the config.
            config.Token = GetTerminalId();
            base.Save(config);
        }

        public bool IsConfigurated()
        {
            var config = Load();
            // Loads through the base class on every call. GetDefaultConfig sets only Server, not
            // Token.
            return config.Token != null;
        }
    
        protected override MineTraConfig GetDefaultConfig()
        {
            return new MineTraConfig()
            {
                Server = "https://server.ru"
            };
        }
    }
}
