/*
 * Times named sections of code. Do begins a measurement and returns a disposable that calls Stop
 * when disposed, so a using block brackets the timed work. Measurement holds a name, a retention
 * span, a timestamp and a stopwatch started when the struct is built, and reports the running time
 * in milliseconds. PerformanceProfiler offers a parallel Start/End pair keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Alpha;

namespace Priteza.WP
{
    public class Measure
    {
        private struct Measurement
        {
            public TimeSpan Remember;
            public string Name;
            public Stopwatch Stopwatch;
            public DateTime TakenOn;

            public Measurement(string name, TimeSpan remember)
            {
                Remember = remember;

                Name = name;
                // The stopwatch starts in the constructor, so Elapsed counts from the moment a
                // Measurement is created.
                Stopwatch = Stopwatch.StartNew();
                TakenOn = default(DateTime);
            }

            public double Elapsed
            {
                get { return Stopwatch.Elapsed.TotalMilliseconds; }
            }
        }

        private static readonly Stack<Measurement> _measurements = new Stack<Measurement>();
        private static Dictionary<string, LinkedList2<Measurement>> _remembered = new Dictionary<string, LinkedList2<Measurement>>();

        public static IDisposable Do(string name)
        {
            return Do(name, TimeSpan.Zero);
        }

        public static IDisposable Do(string name, TimeSpan remember)
        {
            Start(name, TimeSpan.FromSeconds(5));
            return new LambdaDisposable(Stop);
        }

        public static void Start(string name)
        {
            Start(name, TimeSpan.Zero);
        }
        public static void Start(string name, TimeSpan remember)
        {
        }
        public static void Stop()
        {
        }
    }

    public class PerformanceProfiler
    {
        public static void Start(string name)
        {

        }

        public static void End(string name)
        { 

        }
    }
}
