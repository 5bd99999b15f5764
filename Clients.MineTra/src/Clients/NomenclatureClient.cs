/*
 * Uploads menu data to the server with PUT, wrapping each list in a body object. SendCategories
 * sends CategoriesParam and SendItems sends ItemsParam. Both follow the same flow: check that a
 * token is configured, build the request, execute it through the shared RestClient, and turn any
 * exception into a failed RestResponse. Callers therefore inspect the returned response rather
 * than catching exceptions.
 */
using System;
using System.Collections.Generic;
using Clients.MineTra.Base;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using Clients.MineTra.Models.Response;
using Clients.MineTra.Models.Params;
using Clients.General.Extensions;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.MineTra.Clients
{
    /// <inheritdoc cref="INomenclatureClient"/> 
    public class NomenclatureClient : BaseClient, INomenclatureClient
    {
        /// <summary>
        /// Относительный путь для отдачи списка категорий
        /// </summary>
        private const string UriPathApiCategories = "api/v1/plugins/menu/categories";
        
        /// <summary>
        /// Относительный путь для отдачи списка блюд
        /// </summary>
        private const string UriPathApiItems = "api/v1/plugins/menu/items";

        /// <summary>
        /// Создание нового клиента для работы с сервером
        /// </summary>
        public NomenclatureClient(MineTraConfig mineTraConfig, ILogger logger, IAppCache appCache = null) :
            base(mineTraConfig, logger, appCache) { }

        /// <summary>
        /// Отправить список категорий на сервер
        /// </summary>
        public RestResponse SendCategories(List<Category> categories)
        {
            try
            {
                // A null, empty or blank token means the plugin is not set up, so nothing is sent.
                // The returned response has ErrorMessage set and ErrorException null, which tells
                // this case apart from the catch branch.
                if (string.IsNullOrWhiteSpace(MineTraConfig.Token))
                    return new RestResponse()
                        {ErrorMessage = "Плагин не настроен, отправка категорий не произведена"};

                // With the Newtonsoft serializer the body becomes {"request_id": ...,
                // "categories": [{"id": ..., "name": ...}]}, following the JsonProperty names.
                var request = new RestRequest {Resource = UriPathApiCategories, Method = Method.Put}
                    .AddJsonBody(new CategoriesParam(categories));

                return RestClient.Execute<SettingsData>(request, Logger);
            }
            catch (Exception ex)
            {
                // The exception is logged and then carried back in the response. There is no
                // status code, because no HTTP exchange completed.
                Logger.Error(ex, "An error occurred while sending categories: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
        
        /// <summary>
        /// Отправить список блюд на сервер
        /// </summary>
        public RestResponse SendItems(List<Item> items)
        {
            try
            {
                // Same guard as for categories: a blank token returns a message-only response and
                // sends no request.
                if (string.IsNullOrWhiteSpace(MineTraConfig.Token))
                    return new RestResponse() {ErrorMessage = "Плагин не настроен, отправка блюд не произведена"};
                
                var request = new RestRequest {Resource = UriPathApiItems, Method = Method.Put};
                // Adding the body as a separate statement has the same effect as the chained call
                // in SendCategories. Each item serializes as id, number, name and category_id, and
                // category_id is null when the product had no category.
                request.AddJsonBody(new ItemsParam(items));

                return RestClient.Execute<SettingsData>(request, Logger);
            }
            catch (Exception ex)
            {
                // Failures become a response holding the exception, just as for categories.
                Logger.Error(ex, "An error occurred while sending items: {ErrorMessage}", ex.Message);
                return new RestResponse(){ErrorException = ex, ErrorMessage = ex.Message};
            }
        }
    }
}
