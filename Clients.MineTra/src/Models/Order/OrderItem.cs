using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Clients.MineTra.Models.Order
{
    /// <summary>
    /// Модель блюда заказа
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        /// Id блюда
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Артикул блюда
        /// </summary>
        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Название блюда
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get; set;}

        /// <summary>
        /// Дата и время начала приготовления
        /// </summary>
        [JsonProperty("cooking_start_time")]
        public DateTime? CookingStartTime { get; set; }

        /// <summary>
        /// Время приготовления
        /// </summary>
        [JsonProperty("cooking_time")]
        public TimeSpan? CookingTime { get; set; }

        /// <summary>
        /// Создание позиции заказа
        /// </summary>
        public OrderItem(IOrderProductItem item)
        {
            Id = item.Id;
            Number = item.Product.Number;
            Name = item.Product.Name;
            Amount = item.Amount;
            CookingStartTime = item.CookingStartTime;
            CookingTime = item.CookingTime;
        }

        /// <summary>
        /// Создание позиции заказа
        /// </summary>
        public OrderItem(IOrderCompoundItem item)
        {
            Id = item.Id;
            Number = item.PrimaryComponent.Product.Number;
            Name = item.PrimaryComponent.Product.Name;
            Amount = item.Amount;
            CookingStartTime = item.CookingStartTime;
            CookingTime = item.CookingTime;
        }

        /// <summary>
        /// Создание позиции заказа
        /// </summary>
        public OrderItem(IOrderServiceItem item)
        {
            Id = item.Id;
        }
        
        /// <summary>
        /// Конвертация из IOrderRootItem
        /// </summary>
        public static OrderItem ConvertFrom(IOrderRootItem rootItem)
        {
            if (rootItem is IOrderProductItem productItem)
                return new OrderItem(productItem);
            if (rootItem is IOrderCompoundItem compoundItem)
                return new OrderItem(compoundItem);
            if (rootItem is IOrderServiceItem serviceItem)
                return new OrderItem(serviceItem);
            return null;
        }
    }
}
