/*
 * Pushes a batch of orders to the upsert endpoint with PUT. The caller builds the OrdersParam,
 * including its request_id. A blank token skips the call, and exceptions are logged and returned
 * inside the response. Unlike the menu uploads, the response is not read as typed data.
 */
using System;
using Clients.MineTra.Base;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using Clients.MineTra.Models.Params;
using Clients.General.Extensions;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.MineTra.Clients
{
    /// <inheritdoc cref="IOrdersClient"/> 
    public class OrdersClient : BaseClient, IOrdersClient
    {
        /// <summary>
        /// Относительный путь для отправки заказов на сервер
        /// </summary>
        private const string UriPathApi = "api/v1/plugins/orders/delivery/upsert_batch";

        /// <summary>
        /// Создание нового клиента для работы с сервером
        /// </summary>
        public OrdersClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null) :
            base(mineTraConfig, logger, appCache) { }

        /// <summary>
        /// Отправить заказы на сервер
        /// </summary>
        public RestResponse SendOrders(OrdersParam orders)
        {
            try
            {
                // An unconfigured plugin sends nothing and gets back a response with only a
                // message.
                if (string.IsNullOrWhiteSpace(MineTraConfig.Token))
                    return new RestResponse() {ErrorMessage = "Плагин не настроен, отправка заказов не произведена"};
                
                // Each order is serialized through its JsonProperty names. Service items carry
                // only an id, and an item of unrecognised type appears as null.
                var request = new RestRequest {Resource = UriPathApi, Method = Method.Put}
                    .AddJsonBody(orders);

                return RestClient.Execute(request, Logger);
            }
            catch (Exception ex)
            {
                // The error is logged and then carried back in the response, so the caller decides
                // whether to retry.
                Logger.Error(ex, "An error occurred while sending orders: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
    }
}
