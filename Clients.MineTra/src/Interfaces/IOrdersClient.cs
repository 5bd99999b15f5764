using Clients.MineTra.Base;
using Clients.MineTra.Models.Params;
using LazyCache;
using RestSharp;

using Serilog;

namespace Clients.MineTra.Interfaces
{
    /// <summary>
    /// Интерфейс клиента от заказов
    /// </summary>
    public interface IOrdersClient
    {
        /// <summary>
        /// Отправить заказы на сервер
        /// </summary>
        RestResponse SendOrders(OrdersParam orders);
    }
}
