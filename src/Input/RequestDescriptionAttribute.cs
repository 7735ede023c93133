using System;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Names a request for the shell: the kind of input request it is shown as, and the name
    /// of the request.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RequestDescriptionAttribute : Attribute
    {
        public RequestDescriptionAttribute(string requestKind, string requestName)
        {
            RequestKind = requestKind;
            RequestName = requestName;
        }

        public string RequestKind { get; private set; }

        public string RequestName { get; private set; }
    }
}
