/*
 * Loads its resources when it is constructed and reports that the theme is not dark.
 */
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    public class SimpleResourceService : ResourceService
    {
        public SimpleResourceService() => Load();

        protected override bool IsDarkTheme => false;
    }
}
