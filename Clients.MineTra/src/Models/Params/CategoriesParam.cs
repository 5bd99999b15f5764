using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.MineTra.Models.Params
{
    /// <summary>
    /// Тело запроса по категориям
    /// </summary>
    public class CategoriesParam
    {
        [JsonProperty("request_id")] public Guid RequestId { get; set; }

        /// <summary>
        /// Категории
        /// </summary>
        [JsonProperty("categories")]
        public List<Category> Categories { get; set; }

        /// <summary>
        /// Создание нового запроса по категориям
        /// </summary>
        public CategoriesParam(List<Category> categories)
        {
            Categories = categories;
        }
    }
}
