using Autofac;

namespace Plugin.Sdk.Wpf
{
    /// <summary>
    /// What the plugin's start builds, for the classes that resolve their services late.
    /// </summary>
    public static class PluginContext
    {
        public static IContainer Container { get; set; }
    }
}
