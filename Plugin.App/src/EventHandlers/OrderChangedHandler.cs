/*
 * Records each change to orders and kitchen orders as files on disk: a full JSON snapshot of the
 * entity and a JSON diff against the snapshot seen before it. Both observables feed
 * OnEntityChanged with the entity and a revision-based file-name prefix. EntitySave keeps the last
 * JSON for each entity type and id in the shared IAppCache, diffs the new JSON against it and then
 * replaces it. Files go under the plugin's data storage directory, grouped by type name, current
 * day, entity id and then States or Differences.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JsonDiffPatchDotNet;
using LazyCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.EventHandlers
{
    [Precreation]
    public sealed class OrderChangedHandler : IEventsHandler
    {
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly IPluginIntegrationService _pluginIntegrationService;

        private readonly ILogger _logger;
        private readonly IAppCache _appCache;

        public OrderChangedHandler(INotificationService notificationService,
            IPluginIntegrationService pluginIntegrationService, IOperationService operationService,
            ILogger logger, IAppCache appCache)
        {
            _notificationService = notificationService;
            _pluginIntegrationService = pluginIntegrationService;
            _logger = logger;
            _appCache = appCache;

            var disposables = new CompositeDisposable();

            disposables.Add(_notificationService
                          .OrderChanged
                          .Select(item => item.Entity)
                          .Subscribe(item =>
                           {
                               OnEntityChanged(item, $"{item.Revision}");
                           }));

            disposables.Add(_notificationService
                          .KitchenOrderChanged
                          .Select(item => item.Entity)
                          .Subscribe(item =>
                           {
                               // Kitchen orders are named by the revision of their base order; a
                               // failed lookup is logged so the subscription goes on.
                               try
                               {
                                   var order = operationService.GetOrderById(item.BaseOrderId);
                                   OnEntityChanged(item, $"{order.Revision}");
                               }
                               catch (Exception e)
                               {
                                   _logger.Error(e, e.Message);
                               }
                           }));

            _subscription = disposables;
        }
        
        private void EntitySave(IEntity entity, string prefix)
        {
            try
            {
                var typeName = entity.GetType()
                                     .Name;
                var ticks = DateTime.Now.Ticks;
                // The key combines the runtime type name and the id, so entities of different
                // types that share an id keep separate baselines.
                var cacheKey = $"last json {typeName} {entity.Id}";

                // The first time a key is seen, GetOrAdd stores and returns the current JSON, so
                // the baseline equals the current state. On later calls it returns the JSON stored
                // by the previous call.
                var lastJ = JToken.Parse(_appCache.GetOrAdd(cacheKey, _ => entity.ToJson(Formatting.Indented)));

                var currentJson = entity.ToJson(Formatting.Indented);
                var currentJ = JToken.Parse(currentJson);

                // Replaces the baseline with this state, so the next change for this entity is
                // diffed against this one.
                _appCache.Add(cacheKey, currentJson);

                var diffJson = new JsonDiffPatch().Diff(lastJ, currentJ)
                                                  .ToJson(Formatting.Indented);

                var dirType = Path.Combine(_pluginIntegrationService.GetDataStorageDirectoryPath(), typeName);
                // The day folder uses local time in dd.MM.yyyy form, so changes to one entity that
                // span midnight land in two day folders.
                var dirDate = Path.Combine(dirType, DateTime.Now.ToString("dd.MM.yyyy"));
                var dirEntity = Path.Combine(dirDate, $"{entity.Id}");
                var dirStates = Path.Combine(dirEntity, "States");
                var dirDiffs = Path.Combine(dirEntity, "Differences");
                // Ticks from a single DateTime.Now read follow the prefix, so two saves of the
                // same revision get distinct names. For example, prefix 12 gives a file named "12
                // " followed by the tick count, with the same name in both States and Differences.
                var fileStates = Path.Combine(dirStates, $"{prefix} {ticks}");
                var fileDiffs = Path.Combine(dirDiffs, $"{prefix} {ticks}");

                if (!Directory.Exists(dirType))
                {
                    Directory.CreateDirectory(dirType);
                }

                if (!Directory.Exists(dirDate))
                {
                    Directory.CreateDirectory(dirDate);
                }

                if (!Directory.Exists(dirEntity))
                {
                    Directory.CreateDirectory(dirEntity);
                }

                if (!Directory.Exists(dirStates))
                {
                    Directory.CreateDirectory(dirStates);
                }

                if (!Directory.Exists(dirDiffs))
                {
                    Directory.CreateDirectory(dirDiffs);
                }

                // The snapshot is written before the diff; if the second write throws, the catch
                // logs it and the state file is left without its diff.
                File.WriteAllText(fileStates, currentJson);
                File.WriteAllText(fileDiffs, diffJson);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }
        }

        private void OnEntityChanged(IEntity entity, string prefix)
        {
            // Wraps the save so that no exception leaves the subscriber callback.
            try
            {
                EntitySave(entity, prefix);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
