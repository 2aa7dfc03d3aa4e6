// Stand-in for the Android API: the Java bridge types the project's classes build on.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base class of every object that crosses to the Java side.
    /// </summary>
    public class Object
    {
    }
}

namespace Java.Interop
{
    /// <summary>
    /// Marks a static method whose result Java reads as a static field of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; }
    }
}
