using Plugin.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// The configurator screen: server and save, stop and boost with their hours, refresh, close.
    /// </summary>
    public partial class MineTraConfiguratorView : IViewFor<MineTraConfiguratorViewModel>
    {
        public MineTraConfiguratorView()
        {
            InitializeComponent();
        }

        public MineTraConfiguratorViewModel ViewModel
        {
            get => (MineTraConfiguratorViewModel)DataContext;
            set => DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (MineTraConfiguratorViewModel)value;
        }
    }
}
