using System;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Marks a method that is not part of the interface extension applications program against.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false)]
    public class APIIgnoreMethodAttribute : Attribute
    {
    }
}
