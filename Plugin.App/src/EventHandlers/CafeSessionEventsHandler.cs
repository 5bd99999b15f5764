/*
 * Listens for cafe session opening and closing notifications and, on either one, pushes the
 * current product categories and products through the nomenclature service. The constructor
 * subscribes both handlers at once and keeps them in one composite, so a single Dispose ends both.
 * Each handler logs the event, then starts the two sends on pool threads and returns without
 * waiting for them.
 */
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Plugin.App.EventHandlers
{
    [Precreation]
    public sealed class CafeSessionEventsHandler : IEventsHandler
    {
        /// <summary>
        /// Holds both subscriptions; disposing it disposes each one it contains.
        /// </summary>
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;

        private readonly ILogger _logger;
        private readonly INomenclatureService _nomenclatureService;

        public CafeSessionEventsHandler(INotificationService notificationService, 
            INomenclatureService nomenclatureService, ILogger logger)
        {
            _notificationService = notificationService;
            _nomenclatureService = nomenclatureService;
            _logger = logger;
            var disposables = new CompositeDisposable();
            disposables.Add(_notificationService
                            .CafeSessionOpening
                            .Subscribe(OnCafeSessionOpening));

            disposables.Add(_notificationService
                            .CafeSessionClosing
                            .Subscribe(OnCafeSessionClosing));
            
            _subscription = disposables;
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }

        private void OnCafeSessionOpening((IReceiptPrinter Printer, IViewManager ViewManager) obj)
        {
            try
            {
                _logger.Information("Cafe Session opening");
                SendNomenclature();
            }
            catch (Exception e)
            {
                // Covers the logging and the starting of the tasks; the work inside the tasks is
                // logged by NomenclatureService's own catch blocks.
                _logger.Error(
                    e,
                    "An error occurred while processing the shift open event: {ErrorMessage}",
                    e.Message
                );
            }
        }

        private void SendNomenclature()
        {
            // The two sends run as separate pool tasks, in parallel and not awaited. Each can keep
            // retrying for up to 75 × 25 s = 1875 s (about 31 minutes), which would otherwise hold
            // up the notification callback.
            Task.Run(() =>
            {
                _nomenclatureService.TrySendCategories();
            });
            Task.Run(() =>
            {
                _nomenclatureService.TrySendItems();
            });
        }

        private void OnCafeSessionClosing((IReceiptPrinter Printer, IViewManager ViewManager) obj)
        {
            try
            {
                _logger.Information("Cafe Session closing");
                SendNomenclature();
            }
            catch (Exception e)
            {
                _logger.Error(
                    e,
                    "An error occurred while handling the shift close event: {ErrorMessage}",
                    e.Message
                );
            }
        }
    }
}
