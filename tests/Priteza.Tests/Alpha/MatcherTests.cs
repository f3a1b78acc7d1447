using Alpha;
using Xunit;

namespace Priteza.Tests.AlphaTests
{
    public class MatcherTests
    {
        private class FlagEvent : IEvent, IItemCarrier<bool>
        {
            public FlagEvent(bool item)
            {
                Item = item;
            }

            public bool Item { get; private set; }
        }

        private class OtherEvent : IEvent
        {
        }

        [Fact]
        public void ItemCarrierMatcherHandsOutTheItemOfMatchingCarriers()
        {
            var any = new ItemCarrierMatcher<IEvent, FlagEvent, bool>(null);
            var onlyTrue = new ItemCarrierMatcher<IEvent, FlagEvent, bool>(t => t.Item);

            Assert.True(any.TryMatch(new FlagEvent(false), out var item));
            Assert.False(item);
            Assert.True(onlyTrue.TryMatch(new FlagEvent(true), out item));
            Assert.True(item);
            Assert.False(onlyTrue.Matches(new FlagEvent(false)));
            Assert.False(any.Matches(new OtherEvent()));
        }

        [Fact]
        public void TypeMatcherAndMatcherSelectByType()
        {
            var typeMatcher = new TypeMatcher<IEvent, FlagEvent>();
            var flag = new FlagEvent(true);
            Assert.True(typeMatcher.TryMatch(flag, out var matched));
            Assert.Same(flag, matched);
            Assert.False(typeMatcher.TryMatch(new OtherEvent(), out matched));

            var matcher = new Matcher<IEvent>();
            Assert.False(matcher.Matches(flag));
            matcher.Add<FlagEvent>(t => !t.Item).Add<OtherEvent>(t => true);
            Assert.False(matcher.Matches(flag));
            Assert.True(matcher.Matches(new FlagEvent(false)));
            Assert.True(matcher.Matches(new OtherEvent()));
        }
    }
}
