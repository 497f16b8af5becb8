/*
 * Raised when a value array would exceed its maximum size.
 */
using System;

namespace Sysalin.FastInfoset
{
    /// <summary> Represents a instance maximum size violation</summary>
    internal class ValueArrayResourceException : System.SystemException
    {
        public ValueArrayResourceException()
        {
        }

        public ValueArrayResourceException(System.String message)
            : base(message)
        {
        }
    }
}
