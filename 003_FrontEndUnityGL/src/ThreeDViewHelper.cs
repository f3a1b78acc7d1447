/*
 * Connects scene-model events to Unity objects. Awake finds UiHelper and Creator3D by GameObject
 * name and exposes a Listener as SceneListener. That Listener forwards added, updated and removed
 * scene objects, and their component changes, to Creator3D through visitor objects.
 */
using UnityEngine;
using Priteza.WP.Views.ThreeD.Scene;
using GalmeRel;
using Vector3 = UnityEngine.Vector3;

namespace FrontEnd.UnityGL
{
    class ThreeDViewHelper : MonoBehaviour
    {
        private Creator3D _creator3D;
        private Frontend _frontend;
        private FrontEnd.UnityGL.UI.UiHelper _helper;
        public SceneUpdatesListener SceneListener { get; private set; }

        public void Awake()
        {
            // Objects named "UI Root" and "3dHelper" must exist when Awake runs, or GetComponent
            // is called on null.
            _helper = GameObject.Find("UI Root").GetComponent<FrontEnd.UnityGL.UI.UiHelper>();
            _creator3D = GameObject.Find("3dHelper").GetComponent<Creator3D>();
            _frontend = _helper.GetFrontend();
            // Created in Awake so SceneListener is already set before any other component's Start
            // reads it.
            SceneListener = new Listener(this);
            _creator3D.UpdateCamera();
        }

        private Vector3 ConvertAndScale(Float3 f, float scale)
        {
            // Converts a model Z-up point to Unity Y-up and divides by scale. For example, (100,
            // 200, 300) with scale 100 gives (1, 3, -2).
            return new Vector3(f.X / scale, f.Z / scale, -f.Y / scale);
        }

        private class Listener : SceneUpdatesListener
        {
            private readonly ThreeDViewHelper _owner;

            public Listener(ThreeDViewHelper owner)
            {
                _owner = owner;
            }

            public override void SceneObjectAdded(SceneObject sceneObject)
            {
                var parentId = sceneObject.Parent != null ? (long?)sceneObject.Parent.Id : null;
                // Root objects pass a null parent, and the Id doubles as the GameObject name.
                _owner._creator3D.AddEmptyGameObject(sceneObject.Id, sceneObject.Id.ToString(), sceneObject.Transform, parentId);
                var components = sceneObject.GetComponents();
                var visitorAdd = new Creator3D.AddComponentVisior(sceneObject, _owner._creator3D);
                foreach (var component in components)
                {
                    component.Accept(visitorAdd);
                }
                // All components were just added in full, so the pending change queue is cleared
                // to keep them from being applied again on a later update.
                sceneObject.ClearComponentChangeQueue();
            }

            public override void SceneObjectUpdated(SceneObject sceneObject)
            {
                _owner._creator3D.UpdateTransform(sceneObject.Id, sceneObject.Transform);
                // Only the changed components are visited after the transform is applied.
                VisitComponents(sceneObject);
            }

            public override void SceneObjectRemoved(SceneObject sceneObject)
            {
                _owner._creator3D.RemoveObject(sceneObject.Id);
            }

            private void VisitComponents(SceneObject sceneObject)
            {
                var changedComponents = sceneObject.GetChangedComponents();
                var visitorAdd = new Creator3D.AddComponentVisior(sceneObject, _owner._creator3D);
                var visitorUpdate = new Creator3D.UpdateComponentVisior(sceneObject, _owner._creator3D);
                var visitorRemove = new Creator3D.RemoveComponentVisior(sceneObject, _owner._creator3D);
                foreach (var component in changedComponents)
                {
                    // The three checks are independent, so each change entry goes to whichever
                    // visitors match its type.
                    if (component is ComponentAdded) (component as ComponentAdded).Component.Accept(visitorAdd);
                    if (component is ComponentUpdated) (component as ComponentUpdated).Component.Accept(visitorUpdate);
                    if (component is ComponentRemoved) (component as ComponentRemoved).Component.Accept(visitorRemove);
                }
            }
        }
    }
}
