/*
 * Adapts a pair of delegates to IConstraint: the fast delegate answers MayBeConstrainedFastCheck
 * and the optional slow one answers IsConstrainedPrecise.
 */
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Constraints
{
    public class LambdaConstraint : IConstraint
    {
        private readonly IsConstrainedDelegate _fastCheck;
        private readonly IsConstrainedDelegate _slowCheck;

        public LambdaConstraint(IsConstrainedDelegate fastCheck, IsConstrainedDelegate slowCheck = null)
        {
            _slowCheck = slowCheck;
            _fastCheck = fastCheck;
        }

        #region IConstraint Members

        public bool IsConstrainedPrecise(Float2 delta)
        {
            // With no slow delegate the precise check never constrains, whatever the fast check
            // said.
            if (_slowCheck == null)
            {
                return false;
            }
            return _slowCheck(delta);
        }

        public bool MayBeConstrainedFastCheck(Float2 delta)
        {
            return _fastCheck(delta);
        }

        #endregion
    }
}
