using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Clients.MineTra.Models.Order
{
    /// <summary>
    /// Модель заказа
    /// </summary>
    public class OrderSummary
    {
        /// <summary>
        /// Id заказа
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Версия заказа
        /// </summary>
        [JsonProperty("version_id")]
        public int VersionId { get; set; }

        /// <summary>
        /// Статус заказа
        /// </summary>
        [JsonProperty("status")]
        public OrderStatus Status { get; set; }

        /// <summary>
        /// Время создания
        /// </summary>
        [JsonProperty("create_time")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Блюда заказа
        /// </summary>
        [JsonProperty("items")]
        public IReadOnlyList<OrderItem> Items { get; set; }

        /// <summary>
        /// Идентификатор доставки
        /// </summary>
        [JsonProperty("delivery_id")]
        public Guid DeliveryId { get; set; }

        /// <summary>
        /// Статус доставки 
        /// </summary>
        [JsonProperty("delivery_status")]
        public DeliveryStatus DeliveryStatus { get; set; }

        /// <summary>
        /// Ожидаемое время доставки
        /// </summary>
        [JsonProperty("expected_deliver_time")]
        public DateTime ExpectedDeliverTime { get; set; }

        /// <summary>
        /// Длительность (для кухонной доставки)
        /// </summary>
        [JsonProperty("duration")]
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Адрес доставки
        /// </summary>
        [JsonProperty("address")]
        public IAddress Address { get; set; }

        /// <summary>
        /// Создание нового заказа
        /// </summary>
        public OrderSummary(IDeliveryOrder order)
        {
            Id = order.Id;
            VersionId = order.Revision;
            Status = order.Status;
            CreateTime = order.CreateTime;
            Items = order.Items?.Select(item => OrderItem.ConvertFrom(item)).ToList();
            DeliveryId = order.DeliveryId;
            DeliveryStatus = order.DeliveryStatus;
            ExpectedDeliverTime = order.ExpectedDeliverTime;
            Duration = order.Duration;
            Address = order.Address;
        }

        /// <summary>
        /// Создание нового заказа
        /// </summary>
        public OrderSummary(IOrder order)
        {
            Id = order.Id;
            VersionId = order.Revision;
            Status = order.Status;
            Items = order.Items?.Select(item => OrderItem.ConvertFrom(item)).ToList();
        }

        public static OrderSummary FromIikoOrder(IOrder order)
        {
            // Адрес и тайминги доставки находятся в интерфейсе IDeliveryOrder
            if (order is IDeliveryOrder deliveryOrder)
                return new OrderSummary(deliveryOrder);

            return new OrderSummary(order);
        }
    }
}
