// Stand-in for the front program's API (Resto.Front.Api): its data types, with only the members
// that the plug-in reads. The front program itself implements them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.Data.Common
{
    public interface IEntity
    {
        Guid Id { get; }
    }

    /// <summary>
    /// An entity as it is after a change.
    /// </summary>
    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductCategory : IEntity
    {
        string Name { get; }
    }

    public interface IProduct : IEntity
    {
        string Number { get; }

        string Name { get; }

        IProductCategory Category { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public interface IOrder : IEntity
    {
        int Revision { get; }

        OrderStatus Status { get; }

        IReadOnlyList<IOrderRootItem> Items { get; }
    }

    public interface IOrderRootItem : IEntity
    {
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        IProduct Product { get; }

        decimal Amount { get; }

        DateTime? CookingStartTime { get; }

        TimeSpan? CookingTime { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }

        decimal Amount { get; }

        DateTime? CookingStartTime { get; }

        TimeSpan? CookingTime { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        IProduct Product { get; }
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public enum DeliveryStatus
    {
        New,
        Waiting,
        OnWay,
        Delivered,
        Closed,
        Cancelled
    }

    public interface IAddress
    {
    }

    public interface IDeliveryOrder : IOrder
    {
        DateTime CreateTime { get; }

        Guid DeliveryId { get; }

        DeliveryStatus DeliveryStatus { get; }

        DateTime ExpectedDeliverTime { get; }

        TimeSpan? Duration { get; }

        IAddress Address { get; }
    }
}

namespace Resto.Front.Api.Data.Kitchen
{
    public interface IKitchenOrder : IEntity
    {
        Guid BaseOrderId { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
    }

    public interface IPaymentDataContext
    {
    }
}
