/*
 * Lets the user set the server connection and switch the point between stopped, boosted and
 * normal. Status flows from the control service's GetStatus through UpdateStatus into IsStopped,
 * IsBoosted and the hour fields. When the user toggles IsStopped or IsBoosted, the matching start
 * or cancel command calls SetStatus and then refreshes. IsUpdatingFromServer is the shared guard:
 * while it is true, flag changes are treated as a refresh and send no commands. The constructor
 * sets it true, and it is cleared at the end of UpdateStatus or when UpdateStatus fails.
 * SaveConfig checks a new server by querying status with a client built from the unsaved config,
 * and saves only on an OK reply.
 */
using System;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;

using Serilog;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Autofac;

using Resto.Front.Api;
using Resto.Front.Api.UI;
using DynamicData.Binding;

using Plugin.App.Enums;
using Plugin.App.Interfaces;

using Clients.MineTra.Models;
using Clients.MineTra.Interfaces;

using Plugin.Sdk;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;

namespace Plugin.App.Wpf.ViewModels
{
    public class MineTraConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// Holds the error-logging subscriptions to each command's ThrownExceptions.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        private readonly IOperationService _operationService;
        private readonly ILogger _logger;
        private readonly BaseConfigurationService<MineTraConfig> _configurationService;
        private readonly IControlService _controlService;
        private readonly IDialogService _dialogService;

        private MineTraConfig _config;

        [Reactive] public string Server { get; set; }
        /// <summary>
        /// Whole hours: they are multiplied by 60 when sent and rounded up from minutes when read
        /// back.
        /// </summary>
        [Reactive] public int StopHours { get; set; }
        [Reactive] public bool IsStopped { get; set; }
        [Reactive] public int BoostHours { get; set; }
        [Reactive] public bool IsBoosted { get; set; }

        /// <summary>
        /// Set true by LoadConfig and by a successful save, and set false when a refresh reports
        /// Unconfigured.
        /// </summary>
        [Reactive] public bool IsConfigurated { get; set; }

        [Reactive] public string StopTime { get; set; }
        [Reactive] public string BoostTime { get; set; }
        [Reactive] public bool IsWaiting { get; set; }

        /// <summary>
        /// Guard flag: true while flag changes come from the server, so the toggle subscriptions
        /// skip sending commands.
        /// </summary>
        [Reactive] public bool IsUpdatingFromServer { get; set; }


        public IObservable<bool> CanSaveConfigObservable { get; }
        /// <summary>
        /// Works only when HostScreen is an AppRouterScreen with a View; the same holds for
        /// CloseCommand.
        /// </summary>
        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        public string UrlPathSegment => "MineTraConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        public ReactiveCommand<Unit, Unit> UpdateStatusCommand { get; }
        public ReactiveCommand<Unit, Unit> StartStopTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelStopTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> StartBoostTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelBoostTimeCommand { get; }

        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        /// <summary>
        /// A new command is built each time this property is read.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create((HostScreen as AppRouterScreen).View.Close);


        public MineTraConfiguratorViewModel(
                ILogger logger,
                IOperationService operationService,
                BaseConfigurationService<MineTraConfig> configurationService,
                IScreen screen,
                IControlService controlService,
                IDialogService dialogService,
                IViewManager viewManager)
        {
            HostScreen = screen;
            _configurationService = configurationService;
            ViewManager = viewManager;
            _logger = logger;
            _operationService = operationService;
            _controlService = controlService;
            _dialogService = dialogService;


            // Save is enabled only while Server is neither null nor empty.
            CanSaveConfigObservable = this.WhenAnyValue(x => x.Server, CanSaveConfig);

            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);

            UpdateStatusCommand = ReactiveCommand.CreateFromObservable(UpdateStatus);

            StartStopTimeCommand = ReactiveCommand.CreateFromObservable(StartStopTime);
            CancelStopTimeCommand = ReactiveCommand.CreateFromObservable(CancelStopTime);

            StartBoostTimeCommand = ReactiveCommand.CreateFromObservable(StartBoostTime);
            CancelBoostTimeCommand = ReactiveCommand.CreateFromObservable(CancelBoostTime);


            // Every command's errors are logged. The status refresh also clears the guard, so
            // toggles work again after a failed refresh.
            _disposables = new CompositeDisposable
            {
                LoadConfigCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                SaveConfigCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                StartStopTimeCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                CancelStopTimeCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                StartBoostTimeCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                CancelBoostTimeCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                UpdateStatusCommand.ThrownExceptions.Subscribe((ex) =>
                {
                    _logger.Error(ex, "При обновлении статуса произошла непредвиденная ошибка: {ErrorMessage}", ex.Message);

                    IsUpdatingFromServer = false;
                }),
            };

            // Set before the subscriptions below, which notify at once with the starting false
            // values, so those first notifications send no cancel requests.
            IsUpdatingFromServer = true;

            // True starts a stop and false cancels it, but only for changes made while no refresh
            // is running.
            this.WhenValueChanged(x => x.IsStopped, notifyOnInitialValue: true).Subscribe(stopped =>
            {
                if (!IsUpdatingFromServer)
                {
                    if (stopped)
                    {
                        StartStopTimeCommand.Execute().RunAsync();
                    }
                    else
                    {
                        CancelStopTimeCommand.Execute().RunAsync();
                    }
                }
            });

            this.WhenValueChanged(x => x.IsBoosted, notifyOnInitialValue: true).Subscribe(boosted =>
            {
                if (!IsUpdatingFromServer)
                {
                    if (boosted)
                    {
                        StartBoostTimeCommand.Execute().RunAsync();
                    }
                    else
                    {
                        CancelBoostTimeCommand.Execute().RunAsync();
                    }
                }
            });
        }

        public IObservable<Unit> StartStopTime()
        {
            return Observable.Start(() =>
            {
                _logger.Information("Сработала установка на стоп");

                // For example, StopHours 2 is sent as 120 minutes. The Normal current status does
                // not affect the Stopped case.
                _controlService.SetStatus(PointStatus.Stopped, StopHours * 60, PointStatus.Normal);

                // The refresh brings the flags and hours back in line with what the server now
                // reports.
                UpdateStatusCommand.Execute().RunAsync();
            },
            RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> StartBoostTime()
        {
            // The client call runs on a thread-pool task, unlike StartStopTime, whose action runs
            // on the main-thread scheduler.
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() =>
                {
                    _logger.Information("Сработала установка на буст");

                    _controlService.SetStatus(PointStatus.Boosted, BoostHours * 60, PointStatus.Normal);

                    UpdateStatusCommand.Execute().RunAsync();
                });
            },
            RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> CancelStopTime()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() =>
                {
                    _logger.Information("Сработала отмена стопа");

                    // SetStatus ignores minutes for Normal, so the BoostHours value has no effect.
                    // Passing Stopped as the current status selects resume.
                    _controlService.SetStatus(PointStatus.Normal, BoostHours * 60, PointStatus.Stopped);

                    UpdateStatusCommand.Execute().RunAsync();
                });
            },
            RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> CancelBoostTime()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() =>
                {
                    _logger.Information("Сработала отмена буста");

                    // Passing Boosted as the current status selects the unboost call.
                    _controlService.SetStatus(PointStatus.Normal, BoostHours * 60, PointStatus.Boosted);

                    UpdateStatusCommand.Execute().RunAsync();
                });
            },
            RxApp.MainThreadScheduler);
        }


        public IObservable<Unit> LoadConfig()
        {
            return Observable.Start(() =>
            {
                _config = _configurationService.Load();

                Server = _config.Server;

                // If the guard set in the constructor is still true, these resets send no
                // commands; the refresh below then sets the real flags.
                IsStopped = false;
                IsBoosted = false;

                // Set before any server check, so loading alone marks the view as configured until
                // a refresh reports Unconfigured.
                IsConfigurated = true;

                UpdateStatusCommand.Execute().RunAsync();
            },
            RxApp.MainThreadScheduler);
        }

        internal bool CanSaveConfig(string server) => !string.IsNullOrEmpty(server);
        public IObservable<Unit> SaveConfig()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() =>
                {
                    var mineTraConfig = new MineTraConfig
                    {
                        Server = Server,
                        Token = _operationService.GetTerminalsGroupById(_operationService.GetHostTerminal().Id).Id.ToString()
                    };

                    try
                    {
                        // The client is resolved with the new config as a named parameter, so the
                        // status check tests the settings that have not been saved yet. Nothing is
                        // saved unless the reply is OK.
                        var response = PluginContext.Container.Resolve<IControlClient>(new NamedParameter("mineTraConfig", mineTraConfig)).GetStatus();

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            _configurationService.Save(mineTraConfig);
                            IsConfigurated = true;

                            // This code runs on a thread-pool task, so the dialog and the window
                            // close are marshalled to the UI thread.
                            Dispatcher.Invoke(
                                () =>
                                {
                                    _dialogService.ShowNotification("ПЛАГИН УСПЕШНО АКТИВИРОВАН", "", "ХОРОШО");

                                    (HostScreen as AppRouterScreen).View.Close();
                                }
                            );
                        }
                        else
                        {
                            Dispatcher.Invoke(
                                () =>
                                {
                                    _dialogService.ShowNotification("ОШИБКА", "Не удалось отправить данные, проверьте подключение к интернету.", "НАЗАД");
                                }
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, ex.Message);

                        Dispatcher.Invoke(
                            () =>
                            {
                                _dialogService.ShowNotification("ОШИБКА", "Проверьте корректность введенных данных.", "Назад");
                            }
                        );
                    }
                });
            },
            RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> UpdateStatus()
        {
            // The guard is set on the UI thread before the observable is returned, so the flag
            // changes caused by the result are not taken for user actions.
            Dispatcher.Invoke(
                () =>
                {
                    return IsUpdatingFromServer = true;
                }
            );

            return Observable.Start(() =>
            {
                // Unconfigured comes back both for a non-OK reply and for a failed request; the
                // last branch handles both.
                var (point, minutes) = _controlService.GetStatus();

                if (point == PointStatus.Normal)
                {
                    IsStopped = false;
                    IsBoosted = false;

                    StopHours = 0;
                    BoostHours = 0;
                }
                else if (point == PointStatus.Boosted)
                {
                    StopHours = 0;
                    // Minutes are rounded up to whole hours: 90 minutes gives 1.5, which becomes
                    // 2, and 1 minute becomes 1 hour.
                    BoostHours = (int)Math.Ceiling(minutes / 60.0);

                    // The flags are set while the guard is still true, so changing them does not
                    // send the command again.
                    IsBoosted = true;
                    IsStopped = false;
                }
                else if (point == PointStatus.Stopped)
                {
                    BoostHours = 0;
                    StopHours = (int)Math.Ceiling(minutes / 60.0);

                    IsBoosted = false;
                    IsStopped = true;
                }
                else
                {
                    IsStopped = false;
                    IsBoosted = false;

                    StopHours = 0;
                    BoostHours = 0;

                    // Any status other than Normal, Boosted or Stopped clears both modes and marks
                    // the view as not configured.
                    IsConfigurated = false;
                }

                // Cleared last; after this, flag changes made by the user send commands again.
                IsUpdatingFromServer = false;
            },
            RxApp.MainThreadScheduler);
        }
    }
}
