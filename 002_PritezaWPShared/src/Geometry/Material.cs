/*
 * Stores a material as five named parameter lists (booleans, colours, floats, strings and texture
 * descriptors), each a Parameters<T> that gives back a per-type fallback for names never set.
 * Values are written and read by name through the indexer. Equality and hashing walk every list
 * through GetAllItems, so two materials are equal when each list holds the same names with equal
 * values, whatever order they were set in.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;

namespace Priteza.WP.Shared.Geometry
{
    public class Material
    {
        public static Material Empty = new Material();

        public readonly Parameters<bool> Boolean;
        public readonly Parameters<Float4> Color;
        public readonly Parameters<float> Float;
        public readonly Parameters<string> String;
        public readonly Parameters<ITextureDescriptor> Texture;

        public Material()
        {
            Boolean = new Parameters<bool>(default(bool));
            Float = new Parameters<float>(default(float));
            // Colours fall back to magenta rather than the type default, so reading an unset
            // colour name yields Colors.Magenta.
            Color = new Parameters<Float4>(Colors.Magenta);
            String = new Parameters<string>(string.Empty);
            Texture = new Parameters<ITextureDescriptor>(default(ITextureDescriptor));
        }

        /// <summary>
        /// Stores the colour under the name "diffuse"; every other list starts empty.
        /// </summary>
        public Material(Float4 diffuse) : this()
        {
            Color["diffuse"] = diffuse;
        }

        public Material Clone()
        {
            throw new System.NotImplementedException("Not fully implemented, copy is unusable");
        }

        private void Assign(Material other)
        {
            // Copies entries list by list through the indexer setter, so a name already present
            // here has its value replaced, and names found only here are kept.
            foreach (var tpl in other.String.GetAllItems())
                String[tpl.Item1] = tpl.Item2;
            foreach (var tpl in other.Texture.GetAllItems())
                Texture[tpl.Item1] = tpl.Item2;
            foreach (var tpl in other.Float.GetAllItems())
                Float[tpl.Item1] = tpl.Item2;
            foreach (var tpl in other.Color.GetAllItems())
                Color[tpl.Item1] = tpl.Item2;
            foreach (var tpl in other.Boolean.GetAllItems())
                Boolean[tpl.Item1] = tpl.Item2;
        }

        /// <summary>
        /// Compares the five lists in turn and returns false at the first one that differs; any
        /// object that is not a Material falls through to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Material)
            {
                Material other = (Material) obj;
                if (!ParameterListsEquals(Boolean, other.Boolean))
                    return false;
                if (!ParameterListsEquals(Color, other.Color))
                    return false;
                if (!ParameterListsEquals(Float, other.Float))
                    return false;
                if (!ParameterListsEquals(String, other.String))
                    return false;
                if (!ParameterListsEquals(Texture, other.Texture))
                    return false;
                return true;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Hashes only the values and sums them, so the order in which entries were set does not
        /// change the hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var retval = 0;
                foreach (Tuple<string, bool> tpl in Boolean.GetAllItems())
                    retval += tpl.Item2.GetHashCode();
                foreach (Tuple<string, Float4> tpl in Color.GetAllItems())
                    retval += tpl.Item2.GetHashCode();
                foreach (Tuple<string, float> tpl in Float.GetAllItems())
                    retval += tpl.Item2.GetHashCode();
                foreach (Tuple<string, string> tpl in String.GetAllItems())
                    retval += tpl.Item2.GetHashCode();
                foreach (Tuple<string, ITextureDescriptor> tpl in Texture.GetAllItems())
                    retval += EqualityComparer<ITextureDescriptor>.Default.GetHashCode(tpl.Item2);
                return retval;
            }
        }

        /// <summary>
        /// Equal counts, plus every name of params1 found in params2 with an equal value, means
        /// both lists hold the same names, because the indexer setter never lets a name appear
        /// twice in one list. For example, [("a",1),("b",2)] and [("b",2),("a",1)] pass, while
        /// [("a",1)] and [("a",1),("b",2)] fail on count.
        /// </summary>
        private bool ParameterListsEquals<T>(Parameters<T> params1, Parameters<T> params2)
        {
            if (params1.GetAllItems().Count != params2.GetAllItems().Count)
                return false;
            foreach (Tuple<string, T> tuple in params1.GetAllItems())
            {
                // Presence is checked first because the indexer returns the fallback for a missing
                // name. For example, Float lists {x:0} and {y:0} have equal counts, and
                // params2["x"] would yield the default 0, matching x's 0.
                if (!params2.HasValue(tuple.Item1))
                    return false;
                // Compares through the default comparer, so a null value here, such as a null
                // texture descriptor, is handled.
                if (!EqualityComparer<T>.Default.Equals(params2[tuple.Item1], tuple.Item2))
                    return false;
            }
            return true;
        }

        private enum MaterialParameterType : byte
        {
            None,
            Boolean,
            Float,
            Color,
            String,
            Texture
        }

        /// <summary>
        /// Ordered name/value pairs with at most one entry per name, plus a fallback for names
        /// never set; every lookup scans the list and compares names ordinally.
        /// </summary>
        public class Parameters<T>
        {
            private readonly T _default;
            private readonly List<Tuple<string, T>> _items;

            public Parameters(T @default)
            {
                _default = @default;
                _items = new List<Tuple<string, T>>();
            }

            public T this[string name]
            {
                get
                {
                    Tuple<string, T> item = _items.FirstOrDefault(t => t.Item1 == name);
                    if (item != null)
                        return item.Item2;
                    return _default;
                }
                set
                {
                    // An existing entry is updated in place and keeps its position; a new name is
                    // appended at the end.
                    Tuple<string, T> item = _items.FirstOrDefault(t => t.Item1 == name);
                    if (item == null)
                    {
                        item = new Tuple<string, T>(name, value);
                        _items.Add(item);
                    }
                    else
                    {
                        item.Item2 = value;
                    }
                }
            }

            public bool HasValue(string name)
            {
                Tuple<string, T> item = _items.FirstOrDefault(t => t.Item1 == name);
                return item != null;
            }

            /// <summary>
            /// Returns the internal list itself, not a copy, so callers iterate the live entries.
            /// </summary>
            internal List<Tuple<string, T>> GetAllItems()
            {
                return _items;
            }
        }
    }
}
