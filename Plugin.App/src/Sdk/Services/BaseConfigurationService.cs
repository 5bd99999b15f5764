using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Keeps a configuration as XML in the plugin's data storage directory. Load reads the
    /// configuration file, else the base file, else the default, and caches what it found; Save
    /// writes the configuration file and replaces the cached value.
    /// </summary>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));
        private readonly string _cacheKey = $"config {typeof(T).FullName}";

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache,
            ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract string BaseConfigFileName { get; }

        protected abstract string ConfigFileName { get; }

        protected abstract T GetDefaultConfig();

        public virtual T Load()
        {
            return _appCache.GetOrAdd(_cacheKey, () => Read(ConfigFileName) ?? Read(BaseConfigFileName) ?? GetDefaultConfig());
        }

        public virtual void Save(T config)
        {
            using (var stream = File.Create(GetPath(ConfigFileName)))
            {
                _serializer.Serialize(stream, config);
            }

            _appCache.Add(_cacheKey, config);
            _logger.Information("Configuration saved to {FileName}", ConfigFileName);
        }

        /// <summary>
        /// null when the file is missing or can't be read.
        /// </summary>
        private T Read(string fileName)
        {
            var path = GetPath(fileName);

            if (!File.Exists(path))
                return null;

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)_serializer.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to read {FileName}: {ErrorMessage}", fileName, ex.Message);
                return null;
            }
        }

        private string GetPath(string fileName)
        {
            return Path.Combine(_integrationService.GetDataStorageDirectoryPath(), fileName);
        }
    }
}
