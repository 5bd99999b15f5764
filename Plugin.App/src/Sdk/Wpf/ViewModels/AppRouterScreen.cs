/*
 * Wraps one WPF window around a ReactiveUI RoutingState. Whenever the router's current view model
 * changes, the view registered for it is looked up, given the view model, and shown as the
 * window's content. The view model's UrlPathSegment becomes the window title. The window takes its
 * background from the resource service's dictionary.
 */
using System;
using System.Windows;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// A window that shows the view of the view model its router is on.
    /// </summary>
    public sealed class AppRouterScreen : IScreen
    {
        public AppRouterScreen(ResourceService resourceService)
        {
            View = new Window
            {
                Width = 480,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            View.Resources.MergedDictionaries.Add(resourceService.Resources);
            // SetResourceReference looks the brush up dynamically, so the background follows
            // BackgroundBrush even when it is added to the dictionary after the window exists.
            View.SetResourceReference(Window.BackgroundProperty, "BackgroundBrush");

            Router.CurrentViewModel.Subscribe(viewModel =>
            {
                // When the router is emptied or no view is registered for the view model, the
                // content becomes null and the window is left blank.
                var view = viewModel == null ? null : ViewLocator.Current.ResolveView(viewModel);

                if (view != null)
                    view.ViewModel = viewModel;

                View.Title = viewModel?.UrlPathSegment;
                View.Content = view;
            });
        }

        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; }
    }
}
