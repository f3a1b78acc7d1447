using System;

namespace Alpha
{
    /// <summary>
    /// Thrown where the code finds a state it assumed could not happen.
    /// </summary>
    public class FalseAssertException : Exception
    {
        public FalseAssertException()
            : base("Assertion failed.")
        {
        }

        public FalseAssertException(string message)
            : base(message)
        {
        }
    }
}
