using System;
using System.Runtime.CompilerServices;
using Alpha;
using Xunit;

namespace Priteza.Tests.AlphaTests
{
    public class WeakEventTests
    {
        private class Owner : IWeakEventHandleOwner
        {
            public WeakEventHandle Handle { get; } = new WeakEventHandle();
            public int Sum;
        }

        [Fact]
        public void RaiseReachesSubscribersUntilTheyUnsubscribe()
        {
            var e = new WeakEvent<Action<int>>();
            var other = new WeakEvent<Action<int>>();
            var a = new Owner();
            var b = new Owner();
            var subscription = e.SubscribeTo(a, v => a.Sum += v);
            a.SubscribeTo(other, v => a.Sum += 100 * v);
            e.SubscribeTo(b, v => b.Sum += v);

            e.Raise(t => t(2));
            other.Raise(t => t(1));
            Assert.Equal(102, a.Sum);
            Assert.Equal(2, b.Sum);

            subscription.Dispose();
            e.Raise(t => t(3));
            Assert.Equal(102, a.Sum);
            Assert.Equal(5, b.Sum);

            a.SubscribeTo(e, v => a.Sum += v);
            a.Handle.UnsubscribeAll();
            e.Raise(t => t(4));
            other.Raise(t => t(4));
            Assert.Equal(102, a.Sum);
            Assert.Equal(9, b.Sum);
        }

        [Fact]
        public void CollectedSubscriberIsNoLongerCalled()
        {
            var e = new WeakEvent<Action>();
            var calls = new int[1];
            var kept = new Owner();
            e.SubscribeTo(kept, () => kept.Sum++);
            SubscribeDroppedOwner(e, calls);

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            e.Raise(t => t());

            Assert.Equal(0, calls[0]);
            Assert.Equal(1, kept.Sum);
            GC.KeepAlive(kept);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeDroppedOwner(WeakEvent<Action> e, int[] calls)
        {
            var owner = new Owner();
            e.SubscribeTo(owner, () => calls[0]++);
        }
    }
}
