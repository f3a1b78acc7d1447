/*
 * Query helpers over a scene tree: ancestor tests, composed transforms, and depth-first searches
 * for components. Searches visit an object before its children, in Children order, and take at
 * most one component per object, the first of the matching type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Scene.Components;

namespace Priteza.WP.Views.ThreeD.Scene
{
    public static class SceneObjectExtensions
    {
        public static SceneObject GetTreeParent(this IEnumerable<SceneObject> objects){
            // Returns the first root in the sequence, or null if every object has a parent or the
            // sequence is empty.
            return objects.FirstOrDefault(t => t.Parent == null);
        }

        /// <summary>
        /// Walks up the Parent chain and returns true at the first ancestor that is probableParent;
        /// a root always gives false.
        /// </summary>
        public static bool HasParent(this SceneObject sceneObject, SceneObject probableParent){
            if (sceneObject.Parent == null) return false;
            if (ReferenceEquals(sceneObject.Parent, probableParent)) return true;

            return HasParent(sceneObject.Parent, probableParent);
        }

        public static GeometryTransform GetGlobalTransformForObject(this SceneObject sceneObject)
        {
            if (sceneObject.Parent != null)
            {
                // Combines the local transform with the parent's global one, child first: for root
                // A and child B the result is B.Transform + A.Transform.
                return sceneObject.Transform + GetGlobalTransformForObject(sceneObject.Parent);
            }
            return sceneObject.Transform;
        }

        public static T GetComponentOfType<T>(this SceneObject sceneObject) where T : class, IComponent
        {
            var components = sceneObject.GetComponents();
            for (int i = 0; i < components.Count; i++)
            {
                // is T also matches subclasses of T, and the first component in attachment order
                // wins.
                if (components[i] is T) return components[i] as T;
            }

            return null;
        }

        public static List<T> GetComponentsInChildren<T>(this SceneObject sceneObject) where T : class, IComponent
        {
            var result = new List<T>();
            var comp = sceneObject.GetComponentOfType<T>();
            if (comp != null) result.Add(comp);

            foreach (var child in sceneObject.Children)
            {
                // Pre-order: for root R with children A and B, the result lists R's component,
                // then A's subtree, then B's subtree.
                result.AddRange(child.GetComponentsInChildren<T>());
            }

            return result;
        }

        /// <summary>
        /// Gets all scene objects with component of attached to SceneObject of type T.
        /// Includes sceneObject itself if attached to it.
        /// </summary>
        public static List<SceneObject> GetSceneObjectsWithComponentOfType<T>(this SceneObject sceneObject) where T : class, IComponent
        {
            var result = new List<SceneObject>();
            var comp = sceneObject.GetComponentOfType<T>();
            if (comp != null) result.Add(sceneObject);

            foreach (var child in sceneObject.Children)
            {
                result.AddRange(child.GetSceneObjectsWithComponentOfType<T>());
            }

            return result;
        }

        public static TChild GetItemCarrierDatamodelOfType<TChild>(
            this IEnumerable<ItemCarrierComponent> items
            ) where TChild : class
        {
            foreach (var component in items)
            {
                var result = component.DatamodelItem as TChild;
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Applies  a given action to all children with a component of type T
        /// </summary>
        public static void ApplyToAllChildrenOfType<T>(this SceneObject sceneObject, Action<T> applier) where T : class, IComponent
        {
            // The list is built before the action runs, so the action works on the objects found
            // at call time.
            sceneObject.GetComponentsInChildren<T>().ForEach(applier);
        }

        public static bool ComponentInHierarchyMeetsRequirement<T>(this SceneObject sceneObject, Func<T, bool> requirement) where T : class, IComponent
        {
            // The whole list is built even though Any stops at the first match; if no component is
            // found the result is false.
            return sceneObject.GetComponentsInChildren<T>().Any(requirement);
        }

        public static List<long> GetFlatHierarchyIds(this SceneObject sceneObject)
        {
            var result = new List<long>();
            result.Add(sceneObject.Id);
            foreach (var child in sceneObject.Children)
            {
                // Pre-order: root 0 with children 1 (which holds 3) and 2 yields [0, 1, 3, 2].
                result.AddRange(child.GetFlatHierarchyIds());
            }
            return result;
        }
    }
}
