// Stand-in for ReactiveUI.Fody's attribute, which is not served: the weaver in stubs/ReactiveUI.Fody
// gives each property marked with it a setter that raises PropertyChanged.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks a property whose changes the weaver announces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
