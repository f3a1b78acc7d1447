using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// Matches a value when any of the added rules does: a rule is a type and a predicate over
    /// values of that type. Add returns the matcher, so rules can be chained.
    /// </summary>
    public class Matcher<TBase>
    {
        private readonly List<Func<TBase, bool>> _rules = new List<Func<TBase, bool>>();

        public Matcher()
        {
        }

        public Matcher<TBase> Add<T>(Func<T, bool> predicate) where T : TBase
        {
            _rules.Add(value => value is T item && predicate(item));
            return this;
        }

        /// <summary>
        /// With no rules nothing matches. Rules are tried in the order they were added, and the
        /// first that matches ends the search.
        /// </summary>
        public bool Matches(TBase value)
        {
            foreach (var rule in _rules)
            {
                if (rule(value))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
