/*
 * Scene components raise ComponentUpdated when they change or are added, and pass themselves to an
 * IComponentVisitor through Accept, which picks the Visit overload for their concrete type.
 */
using Priteza.WP.Views.ThreeD.Scene.Components;

namespace Priteza.WP.Views.ThreeD.Scene
{
	public interface IComponent
	{
		/// <summary>
		/// This should be triggered when a component changes or is added
		/// </summary>
		event System.Action<IComponent> ComponentUpdated;
		void Touch();
		void Accept(IComponentVisitor visitor);
	}

	/// <summary>
	/// Each new component type needs its own Visit overload here, which every visitor must then
	/// implement.
	/// </summary>
	public interface IComponentVisitor
	{
		void Visit(GeometryFilterComponent component);
		void Visit(CollisionComponent component);
		void Visit(GeometryRendererComponent component);
		void Visit(MaterialComponent component);
		void Visit(ItemCarrierComponent component);
		void Visit(CameraComponent component);
		void Visit(LightComponent component);
		void Visit(ReflectionProbeComponent component);
	}
}
