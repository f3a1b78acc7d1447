/*
 * Models a node in a scene tree that carries a transform, child nodes and attached components.
 * Parent and child links are kept two-way: the Parent setter, AddChild and RemoveChild call each
 * other, and reference checks end the recursion after one round. Transform and Parent assignments
 * and component update events raise Changed. Component additions, removals and updates are also
 * queued until GetChangedComponents drains them or ClearComponentChangeQueue drops them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Alpha;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Scene
{
    [DebuggerDisplay("{Id}: parent: {Parent.Id}")]
    public class SceneObject : ITrackable<SceneObject>
    {
        /// <summary>
        /// Shared id counter: the first object built gets id 0, the next gets 1, and so on.
        /// </summary>
        private static long nextId;

        /// <summary>
        /// These three queues hold components added, removed or updated since the last drain; a
        /// component updated twice appears twice in the update queue.
        /// </summary>
        private readonly List<IComponent> _addedComponents = new List<IComponent>();
        private readonly List<SceneObject> _children;
        private readonly List<IComponent> _components = new List<IComponent>();
        private readonly List<IComponent> _removedComponents = new List<IComponent>();
        private readonly List<IComponent> _updatedComponents = new List<IComponent>();
        private SceneObject _parent;
        private GeometryTransform _transform;

        public SceneObject()
        {
            Transform = new GeometryTransform();
            _children = new List<SceneObject>();
            Id = nextId++;
        }

        public GeometryTransform Transform
        {
            get { return _transform; }
            set
            {
                _transform = value;
                OnChanged();
            }
        }

        public SceneObject Parent
        {
            get { return _parent; }
            set
            {
                // Ends the recursion: AddChild and RemoveChild assign Parent again, and this check
                // turns that inner assignment into a no-op.
                if (ReferenceEquals(_parent, value))
                {
                    return;
                }
                var oldParent = _parent;
                // Assigned before AddChild, so AddChild's own child.Parent = this returns at the
                // check above; RemoveChild on the old parent then sees a different Parent and only
                // drops this object from its list.
                _parent = value;
                if (_parent != null)
                {
                    _parent.AddChild(this);
                }
                if (oldParent != null)
                {
                    oldParent.RemoveChild(this);
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Returns a copy, so callers may reparent or remove objects while iterating.
        /// </summary>
        public IEnumerable<SceneObject> Children { get { return _children.ToList(); } }

        public long Id { get; private set; }

        public void AddComponent(IComponent component)
        {
            // A component whose required component is not yet attached is rejected, so required
            // components must be added first.
            if (!ValidateComponentRelations(component)){
                throw new InvalidOperationException("Please verify cross-component requirements when trying to add: " + component.GetType());
            }
            component.ComponentUpdated += ComponentUpdated;
            _components.Add(component);
            // Adding does not raise Changed; the addition shows up only through the queue.
            _addedComponents.Add(component);
        }

        public void RemoveComponent(IComponent component)
        {
            component.ComponentUpdated -= ComponentUpdated;
            _components.Remove(component);
            _removedComponents.Add(component);
        }

        /// <summary>
        /// Builds one update per queued entry, in the order added, removed, updated, and then
        /// empties all three queues, so each change is reported once.
        /// </summary>
        public List<ComponentUpdateBase> GetChangedComponents()
        {
            var updates = new List<ComponentUpdateBase>();
            foreach (var component in _addedComponents)
            {
                updates.Add(new ComponentAdded(component));
            }
            foreach (var component in _removedComponents)
            {
                updates.Add(new ComponentRemoved(component));
            }
            foreach (var component in _updatedComponents)
            {
                updates.Add(new ComponentUpdated(component));
            }
            _addedComponents.Clear();
            _removedComponents.Clear();
            _updatedComponents.Clear();
            return updates;
        }

        public void ClearComponentChangeQueue()
        {
            _addedComponents.Clear();
            _removedComponents.Clear();
            _updatedComponents.Clear();
        }

        public void Touch()
        {
            OnChanged();
        }

        public void AddChild(SceneObject child)
        {
            if (_children.Contains(child)){
                throw new InvalidOperationException("This child is already present");
            }
            child.Parent = this;
            // Setting Parent re-enters this method and already adds the child, so this check
            // prevents a second entry.
            if (!_children.Contains(child))
            {
                _children.Add(child);
            }
        }

        public void RemoveChild(SceneObject child)
        {
            // Clearing Parent re-enters here through the setter, and that inner call removes the
            // child from the list; the Remove below then finds nothing.
            if (ReferenceEquals(child.Parent, this))
            {
                child.Parent = null;
            }
            _children.Remove(child);
        }

        public List<IComponent> GetComponents()
        {
            // Returns the live list, unlike Children, so changes made through it skip the change
            // queues and the update subscription.
            return _components;
        }

        public event ChangeNotificationListener<SceneObject> Changed;

        private void OnChanged()
        {
            // Copied to a local, so a handler removed between the null check and the call cannot
            // lead to a null invocation.
            var local = Changed;
            if (local != null)
            {
                local(this);
            }
        }

        private void ComponentUpdated(IComponent component)
        {
            _updatedComponents.Add(component);
            Touch();
        }

        private bool ValidateComponentRelations(IComponent component)
        {
            var componentType = component.GetType();
            var attributes = Attribute.GetCustomAttributes(componentType);
            foreach (var attribute in attributes)
            {
                var mandatoryAttribute = attribute as MandatoryComponent;
                if (mandatoryAttribute != null){
                    // Needs an attached component whose runtime type equals the required type
                    // exactly; a subclass does not count.
                    return _components.Any(comp => comp.GetType() == mandatoryAttribute.RequiredAttributeType);
                }
            }
            return true;
        }
    }
}
