// Stand-in for the front program's API (Resto.Front.Api): the processors that a plug-in
// registers, called by the front program around payments and cheques, and what they take.
using System;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// A payment system that the front program offers the cashier.
    /// </summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);

        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context);

        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context);

        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operations,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context);

        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context);

        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context);

        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
    }
}

namespace Resto.Front.Api.Devices
{
    /// <summary>
    /// Called by the front program around the cash register's tasks.
    /// </summary>
    public interface IChequeTaskProcessor
    {
        bool IsPrimary { get; }

        void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier,
            IViewManager viewManager);

        void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut,
            bool isCloseSession, IUser cashier, IViewManager viewManager);

        void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device,
            IViewManager viewManager);

        void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);

        void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);

        void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);

        void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);

        BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);
    }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegisterInfo
    {
    }

    /// <summary>
    /// What a processor may add to a cheque.
    /// </summary>
    public sealed class CashRegisterChequeExtensions
    {
    }
}

namespace Resto.Front.Api.Data.Device.Results
{
    /// <summary>
    /// The cash register's result of a task.
    /// </summary>
    public sealed class PostResult
    {
    }

    /// <summary>
    /// A processor's answer before a cheque; a new one lets the cheque go ahead unchanged.
    /// </summary>
    public sealed class BeforeDoCheckActionResult
    {
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    /// <summary>
    /// A cheque that the cash register is to print.
    /// </summary>
    public sealed class ChequeTask
    {
    }
}
