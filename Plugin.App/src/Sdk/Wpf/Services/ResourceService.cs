/*
 * Holds the two theme brushes in a ResourceDictionary, dark or light depending on the subclass's
 * IsDarkTheme. Windows such as AppRouterScreen merge the dictionary, and the brush keys only exist
 * once Load has run.
 */
using System.Windows;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// The theme's brushes for the plugin's windows, light or dark.
    /// </summary>
    public abstract class ResourceService
    {
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        protected abstract bool IsDarkTheme { get; }

        public void Load()
        {
            Resources["BackgroundBrush"] = new SolidColorBrush(IsDarkTheme ? Color.FromRgb(0x2D, 0x2D, 0x30) : Colors.White);
            Resources["ForegroundBrush"] = new SolidColorBrush(IsDarkTheme ? Colors.WhiteSmoke : Colors.Black);
        }
    }
}
