// Stand-in for the front program: the data it keeps, as the plug-in's API sees it.
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public class Entity : IEntity
    {
        public Guid Id { get; set; }
    }

    public sealed class Category : Entity, IProductCategory
    {
        public string Name { get; set; }
    }

    public sealed class Product : Entity, IProduct
    {
        public string Number { get; set; }

        public string Name { get; set; }

        public Guid? CategoryId { get; set; }

        public IProductCategory Category { get; set; }
    }

    public class Order : Entity, IOrder
    {
        public int Revision { get; set; }

        public OrderStatus Status { get; set; }

        public IReadOnlyList<IOrderRootItem> Items { get; set; }
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder
    {
        public DateTime CreateTime { get; set; }

        public Guid DeliveryId { get; set; }

        public DeliveryStatus DeliveryStatus { get; set; }

        public DateTime ExpectedDeliverTime { get; set; }

        public TimeSpan? Duration { get; set; }

        public Address Address { get; set; }

        IAddress IDeliveryOrder.Address => Address;
    }

    public sealed class Address : IAddress
    {
        public string Line { get; set; }
    }

    public abstract class CookingItem : Entity
    {
        public decimal Amount { get; set; }

        public DateTime? CookingStartTime { get; set; }

        public TimeSpan? CookingTime { get; set; }
    }

    public sealed class ProductItem : CookingItem, IOrderProductItem
    {
        public IProduct Product { get; set; }
    }

    public sealed class CompoundItem : CookingItem, IOrderCompoundItem
    {
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
    }

    public sealed class Component : IOrderCompoundItemComponent
    {
        public IProduct Product { get; set; }
    }

    public sealed class ServiceItem : Entity, IOrderServiceItem
    {
    }

    public sealed class KitchenOrder : Entity, IKitchenOrder
    {
        public Guid BaseOrderId { get; set; }
    }

    /// <summary>
    /// The one cash desk of this front program: its cashier, screen, printer and register.
    /// </summary>
    public sealed class Desk : IUser, IViewManager, IReceiptPrinter, ICashRegisterInfo, IPointOfSale,
        IPaymentItem, IPaymentDataContext
    {
    }
}
