/*
 * Keeps one shared set of named debug watches, each shown as a "name: value" string, and raises
 * change notifications so a bound UI can refresh. Set adds or updates watches, WriteLine passes
 * text to TextOutput subscribers, and a composite 2D drawing layer holds shapes for debug drawing.
 * TransformShapes maps those shapes into view space and swaps the collected result into the list
 * that GetDebugShapes returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Priteza.WP.Annotations;
using Priteza.WP.Views.TwoD;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP
{
    public class GlobalWatches : INotifyPropertyChanged
    {
        /// <summary>
        /// The static constructor creates the single instance that every static member goes
        /// through.
        /// </summary>
        static GlobalWatches()
        {
            Instance = new GlobalWatches();
        }

        /// <summary>
        /// Keyed by watch name; renaming an Entry does not change its key here.
        /// </summary>
        public Dictionary<string, Entry> Watches = new Dictionary<string, Entry>();
        private readonly CompositeDrawingLayer2D _drawingLayer2D = new CompositeDrawingLayer2D("Global Watches Drawing Layer");
        private ICollection<Priteza.WP.Drawing.Shapes.IUiAdapterShape> _debugShapes = new List<Priteza.WP.Drawing.Shapes.IUiAdapterShape>();

        public static GlobalWatches Instance { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<Entry> Values
        {
            get
            {
                // Returns a snapshot array, so callers can enumerate it while Set adds new
                // entries.
                return Watches.Values.ToArray();
            }
        }

        public class Entry : INotifyPropertyChanged
        {
            private string _name;
            private string _value;

            public Entry(string name, string value)
            {
                _name = name;
                _value = value;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    if (value == _name)
                    {
                        return;
                    }
                    _name = value;
                    // Only NameValue is announced, so bindings to NameValue refresh when either
                    // part changes.
                    OnPropertyChanged("NameValue");
                }
            }

            public string Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    if (value == _value)
                    {
                        return;
                    }
                    _value = value;
                    OnPropertyChanged("NameValue");
                }
            }

            public string NameValue
            {
                get { return Name + ": " + Value; }
            }

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        public event Action<string> TextOutput;

        protected virtual void OnTextOutput(string obj)
        {
            Action<string> handler = TextOutput;
            // With no subscribers the text is simply dropped.
            if (handler != null) handler(obj);
        }

        public static void WriteLine(string text)
        {
            Instance.OnTextOutput(text);
        }

        public static void Set(string name, object value)
        {
            Entry entry;
            // An existing watch is updated in place, and its Entry raises its own notification; an
            // unchanged string raises nothing.
            if (Instance.Watches.TryGetValue(name, out entry))
            {
                // A null value throws NullReferenceException at ToString.
                entry.Value = value.ToString();
            }
            else
            {
                Instance.Watches[name] = new Entry(name, value.ToString());
                // A new key changes the collection, so listeners of Values are told to re-read the
                // snapshot.
                Instance.OnPropertyChanged("Values");
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public static ICollection<Priteza.WP.Drawing.Shapes.IUiAdapterShape> GetDebugShapes()
        {
            return Instance._debugShapes;
        }

        public static CompositeDrawingLayer2D GetDrawingLayer()
        {
            return Instance._drawingLayer2D;
        }

        internal static void TransformShapes(Float2 viewSize, float zoom, Distance2 offset)
        {
            var collector = new ShapesCollector();
            // The helper maps shapes using the given offset, view size and zoom, and passes the
            // results to the collector.
            var helper = new ViewZoomOffsetHelper(collector, offset, viewSize, zoom, Distance.Zero);
            foreach (Priteza.WP.Drawing.Shapes.IUiAdapterShape shape in Instance._drawingLayer2D.Items)
                shape.Visit(helper);
            // The field is replaced rather than filled in place, so a collection fetched earlier
            // through GetDebugShapes keeps the old shapes.
            Instance._debugShapes = collector.Shapes;
        }
    }
}
