using System;
using System.Runtime.Serialization;


namespace Alpha {
    /**
     * Simple generic wrapper around WeakReference
     **/
    public class WeakReference<T> : WeakReference where T : class {
        public WeakReference( T target ) :
            base( target ) {
        }

        public WeakReference( T target, bool trackResurrection ) :
            base( target, trackResurrection ) {
        }

        protected WeakReference( SerializationInfo info, StreamingContext context ) :
            base( info, context ) {
        }

        /**
         * Return the referenced item, or null if it has been collected.
         **/
        public new T Target {
            get {
                // A null target casts to null; an object of another type stored through the base
                // Target property makes this cast throw InvalidCastException.
                return (T)base.Target;
            }
            set {
                base.Target = value;
            }
        }
    }

    /**
     * Static helper functions for instantiating weak references.
     **/
    public static class Weak {
        /// <summary>
        /// Lets the type argument be inferred from the item.
        /// </summary>
        public static WeakReference<T> Reference<T>( T item ) where T : class {
            return new WeakReference<T>( item );
        }
    }
}
