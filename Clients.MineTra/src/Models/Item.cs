using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;

namespace Clients.MineTra.Models
{
    /// <summary>
    /// Модель блюда
    /// </summary>
    public class Item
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
        /// Id категории
        /// </summary>
        [JsonProperty("category_id")]
        public Guid? CategoryId { get; set; }

        /// <summary>
        /// Создание нового блюда из API IIKO
        /// </summary>
        public Item(IProduct product)
        {
            Id = product.Id;
            Number = product.Number;
            Name = product.Name;
            CategoryId = product.Category?.Id;
        }
    }
}
