// Stand-in for the front program's API (Resto.Front.Api): the host services that the plug-in
// calls, with only the members it uses. The front program itself implements them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// Reads the front program's data and registers the plug-in's processors with it.
    /// </summary>
    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);

        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed);

        IEntity GetHostTerminal();

        IEntity GetTerminalsGroupById(Guid id);

        IReadOnlyList<IProductCategory> GetProductCategories();

        IReadOnlyList<IProduct> GetAllProducts();

        /// <summary>
        /// Shows a warning to the cashier for the given time.
        /// </summary>
        void AddWarningMessage(string message, string title, TimeSpan duration);

        /// <summary>
        /// Offers the processor as a payment system until the returned object is disposed.
        /// </summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);

        /// <summary>
        /// Calls the processor around every cheque until the returned object is disposed.
        /// </summary>
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor);
    }

    /// <summary>
    /// Events of the front program.
    /// </summary>
    public interface INotificationService
    {
        IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionOpening { get; }

        IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionClosing { get; }

        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }

        IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged { get; }
    }

    /// <summary>
    /// What the front program offers the plug-in itself.
    /// </summary>
    public interface IPluginIntegrationService
    {
        /// <summary>
        /// The folder where the plug-in keeps its files.
        /// </summary>
        string GetDataStorageDirectoryPath();

        /// <summary>
        /// Adds a button to the plug-ins menu until the returned object is disposed.
        /// </summary>
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> onClick);
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
    }
}
