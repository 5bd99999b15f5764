/*
 * A cheque task processor that logs the name of each hook the host calls around cash-register
 * operations (cheques, pay-ins, pay-outs, X and Z reports) and changes nothing. It derives from
 * MarshalByRefObject, so calls can reach it by reference across an application domain boundary. It
 * reports itself as not primary and returns a default result from the one hook that needs a value.
 */
using Resto.Front.Api;
using Plugin.Sdk.Attributes;
using System;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Serilog;

namespace Plugin.App.Processors
{
    [Precreation]
    public sealed class TestTaskProcessor : MarshalByRefObject, IChequeTaskProcessor
    {
        private readonly ILogger _logger;
        /// <summary>
        /// The logger is the only state; each hook writes one information line with the hook's
        /// name.
        /// </summary>
        public TestTaskProcessor(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// A null lease from InitializeLifetimeService gives the remoted object an unlimited
        /// lifetime, so the proxy the host holds does not expire while idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Fixed at false on every read.
        /// </summary>
        public bool IsPrimary => false;
        public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforePayIn));
        }

        /// <summary>
        /// sumToPayOut is passed by ref but left as given, so the requested pay-out amount goes
        /// back unchanged.
        /// </summary>
        public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforePayOut));
        }

        public void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterDoCheckAction));
        }

        public void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterPayIn));
        }

        public void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterPayOut));
        }

        public void AfterXReport(ICashRegisterInfo device, PostResult result, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterXReport));
        }

        public void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterZReport));
        }

        public void BeforeXReport(ICashRegisterInfo device, IUser authUser, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeXReport));
        }

        public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeZReport));
        }

        public BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, Resto.Front.Api.UI.IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeDoCheckAction));
            // A freshly constructed result with default values is built on every call.
            return new BeforeDoCheckActionResult();
        }
    }
}
