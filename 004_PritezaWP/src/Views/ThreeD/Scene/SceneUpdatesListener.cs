/*
 * Receives scene changes: View3D.OnTick calls the added, removed, then updated hooks, ordered by
 * hierarchy.
 */
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Scene
{
    public abstract class SceneUpdatesListener
    {
        public abstract void SceneObjectAdded(SceneObject sceneObject);
        public abstract void SceneObjectUpdated(SceneObject sceneObject);
        public abstract void SceneObjectRemoved(SceneObject sceneObject);
    }
}
