/*
 * Sends a batch of front orders through the MineTra orders client and retries a failed batch
 * twice, waiting 20 seconds between attempts. TrySendOrders maps every order to an OrderSummary
 * once and wraps the summaries with a single correlation id in an OrdersParam. It reports the
 * outcome as a bool rather than throwing.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models.Order;
using Clients.MineTra.Models.Params;
using Plugin.App.Interfaces;
using Polly;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Services
{
    public sealed class OrderService: IOrderService
    {
        private readonly IOrdersClient _ordersClient;
        private readonly ILogger _logger;

        public OrderService(IOrdersClient ordersClient, ILogger logger)
        {
            _ordersClient = ordersClient;
            _logger = logger;
        }
        
        /// <summary>
        /// Only a 204 reply counts as success. Exceptions are logged and turned into false, which
        /// TrySendOrders retries.
        /// </summary>
        private bool SendOrders(OrdersParam orders)
        {
            try
            {
                // Logged before every attempt, so a retried batch produces up to three of these
                // lines.
                _logger.Information("Попытка отправить {Count} (кол-во заказов)", orders.Orders.Count());
                var response = _ordersClient.SendOrders(orders);
                
                return response.StatusCode == HttpStatusCode.NoContent;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Ошибка при попытке отправить заказы: {ErrorMessage}", ex.Message);
                return false;
            }
        }
        
        public bool TrySendOrders(List<IOrder> orders)
        {
            // Generated once per call, so all attempts for a batch carry the same correlation id.
            var correlationId = Guid.NewGuid();
            // Every order is mapped before any send. An empty list becomes an empty batch, and
            // that batch is still sent.
            var orderSummaries = orders.Select(x => OrderSummary.FromIikoOrder(x)).ToList();
            var ordersParam = new OrdersParam(orderSummaries, correlationId);

            // Two retries mean at most three attempts and 2 × 20 s = 40 s of waiting before false
            // is returned.
            var retryPolicy = Policy.Handle<TimeoutException>()
                                    .WaitAndRetry(2, retryAttempt => TimeSpan.FromSeconds(20),
                                        (ex, timeSpan, retryNumber, context) =>
                                        {
                                            _logger.Information(
                                                "Order sending failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                                ex.GetType(), ex.Message, timeSpan, retryNumber
                                            );
                                        });
            try
            {
                // A failed attempt throws, so Execute returns only after one succeeded.
                retryPolicy.Execute(() =>
                {
                    if (!SendOrders(ordersParam)) throw new TimeoutException();
                });
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Order sending failed.: {ErrorMessage}", ex.Message);
                // Reached once the retries are spent; the caller learns only that the batch
                // failed.
                return false;
            }
        }
    }
}
