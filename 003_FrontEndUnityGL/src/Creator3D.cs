using System;
using System.Collections.Generic;
using UnityEngine;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using FrontEnd.UnityGL.Interaction.Core;
using Priteza.WP.Resources;
using CoreCamera = Priteza.WP.Views.ThreeD.Camera;
using CoreMaterial = Priteza.WP.Shared.Geometry.Material;
using Material = UnityEngine.Material;
using Vector3 = UnityEngine.Vector3;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// On "3dHelper": mirrors the 3D view's scene objects as Unity objects. Each scene object
    /// becomes a GameObject under its parent's, and its components become meshes, renderers,
    /// colliders and the camera pose. The core is z-up in millimetres, Unity y-up in metres.
    /// </summary>
    public class Creator3D : MonoBehaviour
    {
        /// <summary>
        /// The camera showing the 3D view; the main camera when not set.
        /// </summary>
        public Camera SceneCamera;
        /// <summary>
        /// Copied for every scene material; a plain diffuse material when not set.
        /// </summary>
        public Material BaseMaterial;
        /// <summary>
        /// Core units in one Unity unit.
        /// </summary>
        public float Scale = 1000f;

        private readonly Dictionary<long, GameObject> _objects = new Dictionary<long, GameObject>();
        private readonly List<IDownloadToken> _textureTokens = new List<IDownloadToken>();
        private CoreCamera _coreCamera;

        /// <summary>
        /// The drawn camera follows the core camera's moves every frame while a scene is shown.
        /// </summary>
        public void LateUpdate()
        {
            UpdateCamera();
        }

        /// <summary>
        /// Puts the Unity camera where the core camera of the scene is; before the scene has a
        /// camera this does nothing.
        /// </summary>
        public void UpdateCamera()
        {
            var camera = SceneCamera != null ? SceneCamera : Camera.main;
            if (_coreCamera == null || camera == null)
                return;

            Float3 up;
            Float3 forward;
            CameraHelper.CalculateUpForward(-_coreCamera.Tilt, _coreCamera.Pan, out up, out forward);
            var f = ConvertDirection(forward);

            camera.transform.position = ConvertPoint(_coreCamera.Location);
            // Yaw turns about Unity's up axis, pitch tilts down for a positive angle.
            var yaw = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
            var pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) * Mathf.Rad2Deg;
            camera.transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
            camera.fieldOfView = _coreCamera.FieldOfView.ToDegrees();
            camera.nearClipPlane = _coreCamera.NearClipPlane / Scale;
            camera.farClipPlane = _coreCamera.FarClipPlane / Scale;
        }

        /// <summary>
        /// Root objects pass a null parent id; a parent must have been added before its children.
        /// </summary>
        public void AddEmptyGameObject(long id, string name, GeometryTransform transform, long? parentId)
        {
            var go = new GameObject(name);
            if (parentId.HasValue)
                go.transform.SetParent(_objects[parentId.Value].transform, false);
            else
                go.transform.SetParent(this.transform, false);

            _objects[id] = go;
            UpdateTransform(id, transform);
        }

        /// <summary>
        /// The transform is local to the parent. Rotations apply about x, then y, then z, as the
        /// core applies them.
        /// </summary>
        public void UpdateTransform(long id, GeometryTransform transform)
        {
            var t = _objects[id].transform;
            t.localPosition = ConvertPoint(transform.Position);
            t.localRotation = Quaternion.AngleAxis(transform.RotationZ.ToDegrees(), ConvertDirection(new Float3(0, 0, 1)))
                * Quaternion.AngleAxis(transform.RotationY.ToDegrees(), ConvertDirection(new Float3(0, 1, 0)))
                * Quaternion.AngleAxis(transform.RotationX.ToDegrees(), ConvertDirection(new Float3(1, 0, 0)));
            t.localScale = new Vector3(transform.Scale.X, transform.Scale.Z, transform.Scale.Y);
        }

        /// <summary>
        /// Destroys the object with its children; unknown ids are ignored.
        /// </summary>
        public void RemoveObject(long id)
        {
            GameObject go;
            if (!_objects.TryGetValue(id, out go))
                return;

            var removed = new List<long>();
            foreach (var pair in _objects)
            {
                if (pair.Value.transform.IsChildOf(go.transform))
                    removed.Add(pair.Key);
            }
            foreach (var key in removed)
            {
                _objects.Remove(key);
            }
            Destroy(go);
        }

        /// <summary>
        /// Destroys every object of the scene and releases its textures, for a 3D view that is
        /// left or built anew.
        /// </summary>
        public void Clear()
        {
            foreach (var go in _objects.Values)
            {
                if (go.transform.parent == transform)
                    Destroy(go);
            }
            _objects.Clear();
            foreach (var token in _textureTokens)
            {
                token.Release();
            }
            _textureTokens.Clear();
            _coreCamera = null;
        }

        private GameObject GetObject(SceneObject sceneObject)
        {
            return _objects[sceneObject.Id];
        }

        private Vector3 ConvertPoint(Float3 p)
        {
            return new Vector3(p.X / Scale, p.Z / Scale, -p.Y / Scale);
        }

        private static Vector3 ConvertDirection(Float3 d)
        {
            return new Vector3(d.X, d.Z, -d.Y);
        }

        /// <summary>
        /// Unity's left-handed space shows the other face of a triangle, so each triangle's
        /// winding is reversed.
        /// </summary>
        private Mesh ConvertMesh(TriangleMesh source)
        {
            var mesh = new Mesh();
            var vertices = new Vector3[source.Points.Length];
            for (var i = 0; i < vertices.Length; i++)
            {
                vertices[i] = ConvertPoint(source.Points[i]);
            }
            mesh.vertices = vertices;

            if (source.Normals != null)
            {
                var normals = new Vector3[source.Normals.Length];
                for (var i = 0; i < normals.Length; i++)
                {
                    normals[i] = ConvertDirection(source.Normals[i]);
                }
                mesh.normals = normals;
            }

            if (source.TextureCoordinates != null)
            {
                var uv = new Vector2[source.TextureCoordinates.Length];
                for (var i = 0; i < uv.Length; i++)
                {
                    uv[i] = new Vector2(source.TextureCoordinates[i].X, source.TextureCoordinates[i].Y);
                }
                mesh.uv = uv;
            }

            var triangles = new int[source.Indices.Length];
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                triangles[i] = source.Indices[i];
                triangles[i + 1] = source.Indices[i + 2];
                triangles[i + 2] = source.Indices[i + 1];
            }
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            return mesh;
        }

        private Material ConvertMaterial(CoreMaterial source)
        {
            var material = BaseMaterial != null ? new Material(BaseMaterial) : new Material(Shader.Find("Diffuse"));
            var diffuse = source.Color["diffuse"];
            material.color = new Color(diffuse.X, diffuse.Y, diffuse.Z, diffuse.W);
            // The diffuse map, loaded as the 2D views load their images, goes on when it arrives.
            var texture = source.Texture["diffuse"];
            if (texture != null)
            {
                var token = UI.UiHelper.Instance.GetFrontend().ResourcesProvider.StartLoadingTexture(texture);
                _textureTokens.Add(token);
                Action apply = () => material.mainTexture = ((CoreTexture)token.Result).Image;
                if (token.IsDownloaded)
                    apply();
                else
                    token.DownloadFinished += apply;
            }
            return material;
        }

        private static T GetOrAdd<T>(GameObject go) where T : Component
        {
            var c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        /// <summary>
        /// Sets up the Unity side of a component: a mesh, a renderer, a box collider around the
        /// collision shape, a material or the camera pose. Items, lights and reflection probes
        /// need nothing here.
        /// </summary>
        public class AddComponentVisior : IComponentVisitor
        {
            protected readonly SceneObject SceneObject;
            protected readonly Creator3D Owner;

            public AddComponentVisior(SceneObject sceneObject, Creator3D owner)
            {
                SceneObject = sceneObject;
                Owner = owner;
            }

            public void Visit(GeometryFilterComponent component)
            {
                GetOrAdd<MeshFilter>(Owner.GetObject(SceneObject)).mesh = Owner.ConvertMesh(component.Mesh);
            }

            public void Visit(CollisionComponent component)
            {
                var collider = GetOrAdd<BoxCollider>(Owner.GetObject(SceneObject));
                var hull = component as HullCollisionComponent;
                var obb = component as OrientedBoundingBoxCollisionComponent;
                // An empty hull (a face with no area left) gets a collider of no size.
                if (hull != null && hull.Hull.Points.Length > 0)
                {
                    var bounds = hull.Hull.Bounds();
                    collider.center = Owner.ConvertPoint((bounds.Minimum + bounds.Maximum) / 2);
                    var size = bounds.GetDimensions();
                    collider.size = new Vector3(size.X / Owner.Scale, size.Z / Owner.Scale, size.Y / Owner.Scale);
                }
                else if (obb != null)
                {
                    collider.center = Owner.ConvertPoint(obb.OBB.Center);
                    var size = obb.OBB.Scale;
                    collider.size = new Vector3(size.X / Owner.Scale, size.Z / Owner.Scale, size.Y / Owner.Scale);
                }
                collider.enabled = component.CollisionEnabled;
            }

            public void Visit(GeometryRendererComponent component)
            {
                GetOrAdd<MeshRenderer>(Owner.GetObject(SceneObject)).enabled = component.Mode == GeometryRendererComponent.RenderingMode.Surface
                    || component.Mode == GeometryRendererComponent.RenderingMode.NoShadows;
            }

            public void Visit(MaterialComponent component)
            {
                GetOrAdd<MeshRenderer>(Owner.GetObject(SceneObject)).material = Owner.ConvertMaterial(component.Material);
            }

            public void Visit(ItemCarrierComponent component)
            {
            }

            public void Visit(CameraComponent component)
            {
                Owner._coreCamera = component.Camera;
                Owner.UpdateCamera();
            }

            public void Visit(LightComponent component)
            {
            }

            public void Visit(ReflectionProbeComponent component)
            {
            }
        }

        /// <summary>
        /// A changed component is set up again over what it had.
        /// </summary>
        public class UpdateComponentVisior : AddComponentVisior
        {
            public UpdateComponentVisior(SceneObject sceneObject, Creator3D owner)
                : base(sceneObject, owner)
            {
            }
        }

        /// <summary>
        /// Takes away what AddComponentVisior set up.
        /// </summary>
        public class RemoveComponentVisior : IComponentVisitor
        {
            private readonly SceneObject _sceneObject;
            private readonly Creator3D _owner;

            public RemoveComponentVisior(SceneObject sceneObject, Creator3D owner)
            {
                _sceneObject = sceneObject;
                _owner = owner;
            }

            private void Remove<T>() where T : Component
            {
                var c = _owner.GetObject(_sceneObject).GetComponent<T>();
                if (c != null)
                    Destroy(c);
            }

            public void Visit(GeometryFilterComponent component)
            {
                Remove<MeshFilter>();
            }

            public void Visit(CollisionComponent component)
            {
                Remove<BoxCollider>();
            }

            public void Visit(GeometryRendererComponent component)
            {
                Remove<MeshRenderer>();
            }

            public void Visit(MaterialComponent component)
            {
                var renderer = _owner.GetObject(_sceneObject).GetComponent<MeshRenderer>();
                if (renderer != null)
                    renderer.material = null;
            }

            public void Visit(ItemCarrierComponent component)
            {
            }

            public void Visit(CameraComponent component)
            {
                if (_owner._coreCamera == component.Camera)
                    _owner._coreCamera = null;
            }

            public void Visit(LightComponent component)
            {
            }

            public void Visit(ReflectionProbeComponent component)
            {
            }
        }
    }
}
