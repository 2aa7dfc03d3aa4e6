// Stand-in for the Android API: Android.Runtime, and the namespaces the project names only in
// using directives (a namespace of another assembly exists only where some type is declared in it).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    internal static class NamespaceAnchor { }
}

namespace Android.Widget
{
    internal static class NamespaceAnchor { }
}

namespace Android.Icu.Text
{
    internal static class NamespaceAnchor { }
}

namespace Android.Provider
{
    internal static class NamespaceAnchor { }
}
