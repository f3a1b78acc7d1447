/*
 * Drawing layer of scene objects that adds or removes a whole subtree at once, visiting parents
 * before children.
 */
using Alpha.HierarchicalContainer;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD
{
    public class SimpleDrawingLayer3D: HierarchicalContainerLeaf<SceneObject>, IDrawingLayer<SceneObject>
    {
        public SimpleDrawingLayer3D()
        {}

        public SimpleDrawingLayer3D(string name)
            : base(name)
        { }

        public void AddItemWithChildren(SceneObject sceneObject)
        {
            AddItem(sceneObject);

            foreach (var child in sceneObject.Children)
            {
                AddItemWithChildren(child);
            }
        }

        public void RemoveItemWithChildren(SceneObject sceneObject)
        {
            // Detaching first removes the object from its parent's Children and raises Changed;
            // its own children stay attached below it.
            sceneObject.Parent = null;
            RemoveItemAndDescendants(sceneObject);
        }

        private void RemoveItemAndDescendants(SceneObject sceneObject)
        {
            RemoveItem(sceneObject);

            // Children is a copy, so the walk is not affected by hierarchy changes.
            foreach (var child in sceneObject.Children)
            {
                RemoveItemAndDescendants(child);
            }
        }
    }
}
