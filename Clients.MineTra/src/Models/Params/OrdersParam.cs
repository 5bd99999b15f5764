using System;
using System.Collections.Generic;
using Clients.MineTra.Models.Order;
using Newtonsoft.Json;

namespace Clients.MineTra.Models.Params
{
    /// <summary>
    /// Тело запроса по заказам
    /// </summary>
    public class OrdersParam
    {
        [JsonProperty("request_id")] public Guid RequestId { get; set; }

        /// <summary>
        /// Заказы
        /// </summary>
        [JsonProperty("orders")]
        public List<OrderSummary> Orders { get; set; }
        
        /// <summary>
        /// Создание нового запроса по заказам
        /// </summary>
        public OrdersParam(List<OrderSummary> orders, Guid requestId)
        {
            Orders = orders;
            RequestId = requestId;
        }
    }
}
