using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Sends orders to the kitchen server.
    /// </summary>
    public interface IOrderService
    {
        /// <summary>
        /// true when the server took the orders.
        /// </summary>
        bool TrySendOrders(List<IOrder> orders);
    }
}
