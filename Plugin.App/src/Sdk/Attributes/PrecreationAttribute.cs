using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// Marks a class that the plugin's start creates once, as soon as the plugin is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
