using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;

namespace Clients.MineTra.Models
{
    /// <summary>
    /// Модель категории меню
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Id категории
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Название категории
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Создание новой категории меню из API IIKO
        /// </summary>
        public Category(IProductCategory category)
        {
            Id = category.Id;
            Name = category.Name;
        }
    }
}
