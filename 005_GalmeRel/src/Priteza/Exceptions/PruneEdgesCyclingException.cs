/*
 * An exception type with the usual constructors; it adds no fields, so its message and inner
 * exception are held entirely by the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Priteza.Exceptions
{

    [Serializable]
    public class PruneEdgesCyclingException : Exception
    {
        public PruneEdgesCyclingException()
        {
        }

        public PruneEdgesCyclingException(string message)
            : base(message)
        {
        }

        public PruneEdgesCyclingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the Serializable attribute; the base class
        /// restores the stored message and inner exception.
        /// </summary>
        protected PruneEdgesCyclingException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
        }
    }
}
