// Stand-in for the common exceptions library: the base exception of the outside libraries.
using System;

namespace Elmetor.Common.Exceptions
{
    public class ElmetorException : Exception
    {
        public ElmetorException()
        {
        }

        public ElmetorException(string message)
            : base(message)
        {
        }

        public ElmetorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
