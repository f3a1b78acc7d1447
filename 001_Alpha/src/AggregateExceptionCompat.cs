using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// Several failures thrown as one; kept as its own type from the days before
    /// System.AggregateException, which it now simply is.
    /// </summary>
    public class AggregateExceptionCompat : AggregateException
    {
        public AggregateExceptionCompat(IEnumerable<Exception> inner)
            : base(inner)
        {
        }
    }
}
