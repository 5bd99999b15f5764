using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.MineTra.Models.Params
{
    /// <summary>
    /// Тело запроса по блюдам
    /// </summary>
    public class ItemsParam
    {
        [JsonProperty("request_id")] public Guid RequestId { get; set; }

        /// <summary>
        /// Блюда
        /// </summary>
        [JsonProperty("items")]
        public List<Item> Items { get; set; }

        /// <summary>
        /// Создание нового запроса по блюдам
        /// </summary>
        public ItemsParam(List<Item> items)
        {
            Items = items;
        }
    }
}
