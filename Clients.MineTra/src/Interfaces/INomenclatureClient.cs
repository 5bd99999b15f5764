using System.Collections.Generic;
using Clients.MineTra.Base;
using Clients.MineTra.Models;
using Clients.MineTra.Models.Response;
using Clients.MineTra.Models.Params;
using LazyCache;
using RestSharp;

using Serilog;

namespace Clients.MineTra.Interfaces
{
    /// <summary>
    /// Интерфейс клиента от номенклатуры
    /// </summary>
    public interface INomenclatureClient
    {
        /// <summary>
        /// Отправить список категорий на сервер
        /// </summary>
        RestResponse SendCategories(List<Category> categories);

        /// <summary>
        /// Отправить список блюд на сервер
        /// </summary>
        RestResponse SendItems(List<Item> items);
    }
}
