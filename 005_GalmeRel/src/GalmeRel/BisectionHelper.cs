/*
 * Numeric search helpers over float functions. BinarySearchOpen doubles a step until a predicate
 * fails, then hands that bracket to BinarySearch, which halves it while keeping the predicate true
 * at start and false at end. The Bisection pair works on a value function instead. The overload
 * with a default start walks outward from start by doubling or halving until f crosses target. It
 * then calls the bracketed overload, which narrows the interval by sampling a random point inside
 * it each round. Every method is static, and no state is kept between calls.
 */
using System;

namespace GalmeRel
{
    public class BisectionHelper
    {
        public BisectionHelper() { }

        /// <summary>
        /// Controls how the bracketed Bisection treats a sample already within tolerance of target.
        /// DontCare accepts it. NotGreater keeps moving end in while the value is still above
        /// target. NotLess keeps moving start in while the value is still below target.
        /// </summary>
        public enum BisectionConstraint
        {
            DontCare,
            NotGreater,
            NotLess
        }

        /// <summary>
        /// Expects criteria to hold at start. The step doubles while criteria(start + step) holds,
        /// so with start 0, step 1 and criteria x &lt; 5, the probes are 1, 2, 4 and 8, and the
        /// bracket [0, 8] goes to BinarySearch. A step whose magnitude is already at most epsilon/2
        /// skips the search and returns start.
        /// </summary>
        public static float BinarySearchOpen(Func<float, bool> criteria, float start, float startStep, float epsilon)
        {
            float end = start;
            float step = startStep;
            while (Math.Abs(step) > epsilon/2)
            {
                // Doubling keeps the sign of the step, so a negative startStep searches to the
                // left of start.
                while (criteria(start + step)) // not bounded
                {
                        step *= 2;
                }

                return BinarySearch(criteria, start, start + step, epsilon);
            }

            return end;
        }

        /// <summary>
        /// Halves [start, end] while its width exceeds epsilon, moving start to mid when
        /// criteria(mid) holds and end otherwise. Example: criteria x &lt; 5 on [0, 8] with epsilon
        /// 1 tries mid 4 (true), then 6 and 5 (both false), and stops at width 1, returning 5. If
        /// the width starts within epsilon, start itself is returned.
        /// </summary>
        public static float BinarySearch(Func<float, bool> criteria, float start, float end, float epsilon)
        {           
            float result = start;
            while (Math.Abs(end - start) > epsilon)
            {
                float half = (end - start) / 2;
                float mid = start + half;
                if (criteria(mid))
                {
                    start = mid;
                }
                else
                {
                    end = mid;
                }
                // result follows end, so the value returned lies on the side where criteria was
                // false.
                result = end;
            }
            return result;
        }


        /// <summary>
        /// The update rule moves end in when f(mid) is above target and start in when it is below,
        /// which matches f increasing across [start, end]. Instead of the midpoint, each round
        /// samples a uniformly random point in the interval, so results can differ between runs.
        /// epsilon is halved first and then serves both as the tolerance on f(mid) - target and as
        /// the stall test between successive samples.
        /// </summary>
        public static float Bisection(Func<float, float> f, float target, float epsilon, float start, float end, BisectionConstraint constraint)
        {
            epsilon /= 2;
            Random r = new Random();
            float mid;
            float prev = f(start);
            int iteration = 0;
            do
            {
                iteration++;
                float shift = (end - start) * (float)r.NextDouble();
                mid = start + shift;
                float compare = f(mid);
                // Returns as soon as two consecutive values differ by less than the halved
                // epsilon, whether or not they are near target; the first sample is compared
                // against f(start).
                if (Math.Abs(compare - prev) < epsilon)
                {
                    return mid;
                }

                prev = compare;

                float diff = compare - target;


                // Within tolerance, DontCare stops at once, while NotGreater and NotLess stop only
                // when the value sits on their allowed side of target and otherwise keep
                // narrowing.
                if (Math.Abs(diff) < epsilon)
                {
                    if (constraint == BisectionConstraint.DontCare)
                    {
                        break;
                    }
                    if (constraint == BisectionConstraint.NotGreater)
                    {
                        if (compare > target) // fit
                            end = mid;
                        else break;
                    }
                    if (constraint == BisectionConstraint.NotLess)
                    {
                        if (compare < target) // fit
                            start = mid;
                        else break;
                    }
                }
                else if (diff > 0)
                {
                    end = mid;
                }
                else
                {
                    start = mid;
                }
            } while (true);
            // Reached only through a break, with mid holding the last sample.
            return mid;
        }

        /// <summary>
        /// Finds a bracket by scaling end from start and then delegates. If target is above
        /// f(start), end doubles (start 1 gives 2, 4, 8, ...); otherwise it halves (0.5, 0.25,
        /// ...). This continues while f(end) stays on the same side of target as f(start). When the
        /// end is shrinking and f changes by less than epsilon between steps, end's sign is
        /// flipped, so the walk carries on across zero.
        /// </summary>
        public static float Bisection(Func<float, float> f, float target, float epsilon, float start = 1, BisectionConstraint constraint = BisectionConstraint.DontCare)
        {

            float startValue = f(start);
            if (Math.Abs(startValue - target) <= epsilon)
            {
                return start;
            }

            // A start within epsilon of zero is shifted by epsilon, because doubling or halving
            // zero would never move it.
            if (Math.Abs(start) < epsilon)
            {
                start += epsilon;
            }
            float end = 0;
            float lastInIteraction = start;
            float diff = startValue;
            // True when f(start) lies below target.
            bool leftToRight = target > startValue;

            if (leftToRight)
                end = start * 2;
            else
                end = start / 2;

            int iteration = 0;

            while (true)
            {
                iteration++;

                float end1 = f(end);
                bool leftToRightNow = end1 < target;

                // Stops at the first end whose value is on the other side of target; a value
                // exactly equal to target counts as not below.
                if (leftToRightNow != leftToRight) break;

                // diff holds the previous f value, so diff1 is how much f changed between
                // successive ends; it only decides the sign flips below.
                float diff1 = Math.Abs(end1 - diff);

                leftToRight = leftToRightNow;

                diff = end1;

                lastInIteraction = end;
                if (leftToRight)
                {
                    if (end > 0) end *= 2;
                    else
                    {
                        end /= 2;
                        if (diff1 < epsilon)
                        {
                            end = -end;
                        }
                    }
                }
                else
                {
                    if (end > 0)
                    {
                        end /= 2;
                        if (diff1 < epsilon)
                        {
                            end = -end;
                        }
                    }
                    else
                    {
                        end *= 2;
                    }
                }
            }
            // diff is f(lastInIteraction) here, because the loop breaks before updating it; if
            // that value is already within epsilon, no bracketed search is needed.
            if (Math.Abs(diff - target) <= epsilon)
            {
                return lastInIteraction;
            }

            // Passes the last same-side point and the crossing end as the bracket, ordered by the
            // direction of travel.
            return leftToRight
                    ? Bisection(f, target, epsilon, lastInIteraction, end, constraint)
                    : Bisection(f, target, epsilon, end, lastInIteraction, constraint);
        }
    }
}
