/*
 * Sets up the plugin when the host loads it. It points the static Serilog logger at minetra.log in
 * the host's data storage directory and fills an Autofac container with the host services, a
 * private cache, the configuration, and the clients, services and view model. It then creates the
 * [Precreation] classes at once and hands the payment and cheque-task processors among them to the
 * host. It also registers the configurator view with Splat and adds a menu button that opens it.
 * Each registration's disposable, the container and the log flush are gathered in one
 * CompositeDisposable, so Dispose undoes them together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Autofac;
using Clients.MineTra.Clients;
using Clients.MineTra.Interfaces;
using Clients.MineTra.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App
{
    /// <summary>
    /// The plugin's start, created by the front program when it loads the plugin and disposed when
    /// it unloads it: builds the container, creates every [Precreation] class, registers the
    /// processors and the configurator's menu button. Dispose undoes all of it.
    /// </summary>
    public sealed class MineTraPlugin : IDisposable
    {
        /// <summary>
        /// Holds the undo handle of every registration made with the host, plus the container and
        /// the log flush, so a single Dispose releases them all.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public MineTraPlugin(IOperationService operationService, INotificationService notificationService,
            IPluginIntegrationService integrationService)
        {
            // The log file sits in the host's data storage directory; setting Log.Logger lets the
            // static Log.CloseAndFlush added at the end close this same logger.
            var logger = new LoggerConfiguration()
                         .WriteTo.File(Path.Combine(integrationService.GetDataStorageDirectoryPath(), "minetra.log"))
                         .CreateLogger();
            Log.Logger = logger;

            var builder = new ContainerBuilder();
            // The host services are registered as ready instances so that clients and services can
            // take them as constructor arguments.
            builder.RegisterInstance(operationService);
            builder.RegisterInstance(notificationService);
            builder.RegisterInstance(integrationService);
            builder.RegisterInstance<ILogger>(logger);
            // A cache of its own: the default one is shared by the whole process and outlives the plugin.
            builder.RegisterInstance<IAppCache>(
                new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))));
            // Registered as itself and as its base class with one shared instance, so both resolve
            // to the same service and the same cache entry.
            builder.RegisterType<MineTraConfigurationService>().AsSelf().As<BaseConfigurationService<MineTraConfig>>()
                   .SingleInstance();
            // Read on every resolve, so a saved configuration reaches the next client.
            builder.Register(context => context.Resolve<MineTraConfigurationService>().Load());
            // These types have no lifetime set, so Autofac makes a new instance on each resolve,
            // and each new client gets the configuration as loaded at that moment.
            builder.RegisterType<ControlClient>().As<IControlClient>();
            builder.RegisterType<NomenclatureClient>().As<INomenclatureClient>();
            builder.RegisterType<OrdersClient>().As<IOrdersClient>();
            builder.RegisterType<PingClient>().As<IPingClient>();
            builder.RegisterType<SettingsClient>().As<ISettingsClient>();
            builder.RegisterType<ControlService>().As<IControlService>();
            builder.RegisterType<NomenclatureService>().As<INomenclatureService>();
            builder.RegisterType<OrderService>().As<IOrderService>();
            builder.RegisterType<GeneralConstantsService>().As<IGeneralConstantsService>();
            builder.RegisterType<DialogService>().As<IDialogService>();
            builder.RegisterType<MineTraConfiguratorViewModel>();
            // IsDefined with false only finds the attribute declared on the class itself, not one
            // inherited from a base class.
            var precreated = LoadableTypes().Where(type => type.IsDefined(typeof(PrecreationAttribute), false)).ToArray();
            // AsImplementedInterfaces lets the processor array resolves below find precreated
            // classes; SingleInstance makes the object created in the next loop the same one the
            // host is given.
            builder.RegisterTypes(precreated).AsSelf().AsImplementedInterfaces().SingleInstance();

            var container = builder.Build();
            // Set before the loop so that precreated classes that resolve services late through
            // PluginContext already find the container while they are being built.
            PluginContext.Container = container;

            // Resolving creates each singleton now; the returned object is dropped because the
            // container keeps it.
            foreach (var type in precreated)
                container.Resolve(type);

            // Resolving an array gives every registered implementation, or an empty array when
            // there is none, so no processor is a valid case.
            foreach (var processor in container.Resolve<IPaymentProcessor[]>())
                _disposables.Add(operationService.RegisterPaymentSystem(processor));

            foreach (var processor in container.Resolve<IChequeTaskProcessor[]>())
                _disposables.Add(operationService.RegisterChequeTaskProcessor(processor));

            // ReactiveUI's ViewLocator, which AppRouterScreen uses, finds the view through this
            // Splat registration; the disposable below removes it on unload.
            var viewType = typeof(IViewFor<MineTraConfiguratorViewModel>);
            Splat.Locator.CurrentMutable.Register(() => new MineTraConfiguratorView(), viewType);
            _disposables.Add(Disposable.Create(() => Splat.Locator.CurrentMutable.UnregisterCurrent(viewType)));
            _disposables.Add(integrationService.AddButtonToPluginsMenu("MineTra", OpenConfigurator));
            // Disposing the container also disposes the disposable instances it created, such as
            // the precreated singletons.
            _disposables.Add(container);
            _disposables.Add(Disposable.Create(Log.CloseAndFlush));

            logger.Information("Plugin is started");
        }

        /// <summary>
        /// The plugin's types; where the runtime has no WPF, all but the view's.
        /// </summary>
        private static IEnumerable<Type> LoadableTypes()
        {
            // GetTypes throws ReflectionTypeLoadException when some types can't be loaded; the
            // exception's Types array then holds null for each of them, and those nulls are
            // filtered out.
            try
            {
                return typeof(MineTraPlugin).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }

        private static void OpenConfigurator(IViewManager viewManager)
        {
            // The front program calls this on its UI thread; the screen and view model take the scheduler when made.
            RxApp.MainThreadScheduler = DispatcherScheduler.Current;
            // Each click makes a new screen, so every click opens its own configurator window.
            var screen = new AppRouterScreen(new SimpleResourceService());
            // The screen and the view manager are not in the container, so they are passed as
            // typed parameters for the view model's constructor.
            var viewModel = PluginContext.Container.Resolve<MineTraConfiguratorViewModel>(
                TypedParameter.From<IScreen>(screen), TypedParameter.From(viewManager));

            // ReactiveCommand.Execute is lazy and does nothing until subscribed; navigating sets
            // the router's current view model, and the screen's subscription then puts the view in
            // the window.
            screen.Router.Navigate.Execute(viewModel).Subscribe();
            // Show is not modal and returns at once, so the configuration loads while the window
            // is already open.
            screen.View.Show();
            viewModel.LoadConfigCommand.Execute().Subscribe();
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
