/*
 * Attribute for methods that carries a function name and a display name. AllowMultiple lets one
 * method carry several of them, and the values are fixed at construction.
 */
using System;

namespace Elmetor.Ops.CommandHandlers
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal class CommandHandlerTypeFunctionAttributes : Attribute
    {
        public CommandHandlerTypeFunctionAttributes(string functionName, string functionDisplayName)
        {
            FunctionName = functionName;
            FunctionDisplayName = functionDisplayName;
        }

        public string FunctionName { get;  private set; }
        public string FunctionDisplayName { get; private set; }
    }
}
