/*
 * Sends, once a minute, the orders whose revision is higher than the last sent revision. The
 * constructor seeds that revision with the highest revision among the current orders, so orders
 * that already exist are not sent, and then starts the timer. On each tick it gathers newer orders
 * and passes them to an order service taken from the container. If sending succeeds, the revision
 * moves up to the highest sent revision. If it fails, the revision stays the same, so the same
 * orders are picked up again on the next tick, and a warning is shown.
 */
using Awesome.Worker.Base;

using System;
using System.Linq;
using System.Collections.Generic;

using Serilog;
using Autofac;

using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

using Plugin.App.Interfaces;

using Plugin.Sdk.Wpf;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Extensions;

namespace Plugin.App.Workers
{
    [Precreation]
    public class OrderSendWorker : BaseWorker, IWorker
    {
        private readonly IOperationService _operationService;

        /// <summary>
        /// Highest order revision already handled; only orders with a strictly greater revision are
        /// pending. It is read and written both by the tick and by GetLatestRevision.
        /// </summary>
        private int _revision;

        public OrderSendWorker(
                ILogger logger,
                IOperationService operationService)

            : base(nameof(OrderSendWorker), TimeSpan.FromMinutes(1), false, logger)
        {
            _operationService = operationService;

            // Must run before Start so the first tick already compares against the current orders
            // rather than against 0.
            _revision = GetLatestRevision();

            Logger.Information("Order sending worker is started. Last revision found: {Revision}", _revision);

            Start();
        }

        public override void Elapsed()
        {
            Logger.Information("Сработал воркер отправки заказов");

            var orders = GetLatestOrders();

            // Null here means nothing new, or that gathering the orders failed; in both cases this
            // tick sends nothing.
            if (orders == null)
            {
                Logger.Information("Заказов с ревизией выше {Revision} не было найдено", _revision);

                return;
            }

            // Resolved from the container on every tick rather than injected through the
            // constructor.
            var orderService = PluginContext.Container.Resolve<IOrderService>();

            bool sended = orderService.TrySendOrders(orders);

            if (sended)
            {
                // For example, if the sent orders have revisions 12, 15 and 14, the new mark is
                // 15.
                _revision = GetLatestRevision(orders);

                Logger.Information("Orders have been successfully sent. Last revision updated to: {Revision}", _revision);
            }
            else
            {
                _operationService.AddWarningMessage("Не удалось отправить данные на Kitchen Performance Table, проверьте подключение к интернету.", "Braleria Kitchen", TimeSpan.FromSeconds(5));

                Logger.Information("Unable to send orders. Last revision is: {Revision}", _revision);
            }
        }

        /// <summary>
        /// Returns null instead of an empty list both when no order is newer and when reading
        /// orders throws. Elapsed relies on that null to skip the tick.
        /// </summary>
        private List<IOrder> GetLatestOrders()
        {
            try
            {
                var list = new List<IOrder>();

                var orders = _operationService.GetOrders(false, false)
                                              .Where(x => x.Revision > _revision)
                                              .ToList();

                list.AddRange(orders);

                if (list.Count < 1)
                {
                    return null;
                }

                Logger.Information("Составлен список для отправки: {Count} (кол-во версий заказов)", list.Count());

                return list;
            }
            catch (ArgumentNullException)
            {
                Logger.Information("Список заказов не пополнялся новыми заказами");

                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "При поиске заказов произошла непредвиденная ошибка: {ExMessage}", ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Assigns the field as well as returning the value. DefaultIfEmpty(0) makes an empty order
        /// list give 0 instead of throwing from Max. A passed list is never empty here, because
        /// GetLatestOrders returns null rather than an empty list.
        /// </summary>
        private int GetLatestRevision(List<IOrder> orders = null)
        {
            if (orders == null)
            {
                _revision = _operationService.GetOrders(false, false).Select(x => x.Revision).DefaultIfEmpty(0).Max();

                return _revision;
            }
            else
            {
                _revision = orders.Max(x => x.Revision);

                return _revision;
            }
        }
    }
}
