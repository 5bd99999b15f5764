// Stand-in for ReactiveUI.Fody, which is not served here. Only the attribute is here: its weaver,
// which would make a marked property raise change notifications, is not, so a [Reactive]
// property stays a plain auto-property.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks a property whose changes the weaver would announce.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
