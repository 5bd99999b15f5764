/*
 * Registers a payment type with key test_payment and display name TestPay, whose every callback
 * only writes an information log line naming the called method. No money is moved, no state is
 * kept and no method throws, so its log shows which callbacks the host calls and in what order.
 * Both bool callbacks always return false.
 */
using Resto.Front.Api;
using Plugin.Sdk.Attributes;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Serilog;
using System;

namespace Plugin.App.Processors
{
    [Precreation]
    public sealed class TestPaymentProcessor : IPaymentProcessor
    {
        /// <summary>
        /// This is the only dependency; every method uses it for one line logged under the
        /// MethodName property.
        /// </summary>
        private readonly ILogger _logger;

        public TestPaymentProcessor(ILogger logger)
        {
            _logger = logger;
        }
            
        public string PaymentSystemKey => "test_payment";
        public string PaymentSystemName => "TestPay";
        
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // nameof keeps the logged MethodName in step with the method if the method is renamed.
            _logger.Information("Call {MethodName}", nameof(CanPaySilently));
            // Always false, whatever the sum, order or payment type.
            return false;
        }

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
            // CollectData gathers nothing, and the context passed in is left as it is.
            _logger.Information("Call {MethodName}", nameof(CollectData));
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            _logger.Information("Call {MethodName}", nameof(EmergencyCancelPayment));
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            _logger.Information("Call {MethodName}", nameof(EmergencyCancelPaymentSilently));
        }

        /// <summary>
        /// OnPaymentAdded does not change the order or the payment item.
        /// </summary>
        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operations,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            _logger.Information("Call {MethodName}", nameof(OnPaymentAdded));
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            _logger.Information("Call {MethodName}", nameof(OnPreliminaryPaymentEditing));
            // Returns false for every order and payment item.
            return false;
        }

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            // Pay and PaySilently only log; they neither contact a payment system nor throw.
            _logger.Information("Call {MethodName}", nameof(Pay));
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            _logger.Information("Call {MethodName}", nameof(PaySilently));
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            // The return and emergency-cancel callbacks also just log and return, whatever sum or
            // transactionId they receive.
            _logger.Information("Call {MethodName}", nameof(ReturnPayment));
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(ReturnPaymentWithoutOrder));
        }
    }
}
