/*
 * A drawing layer built from child drawing layers on a hierarchical container node, so a group of
 * layers can stand wherever a single IDrawingLayer<SceneObject> is accepted.
 */
using System.Collections.Generic;
using Alpha.HierarchicalContainer;
using GalmeRel;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD
{
	public class CompositeDrawingLayer3D :
		HierarchicalContainerInternalNode<SceneObject, IDrawingLayer<SceneObject>>,
		IDrawingLayer<SceneObject>,
		IHierarchicalContainer<SceneObject>
	{
		#region Constructors (3) 

		public CompositeDrawingLayer3D()
		{
		}

		/// <summary>
		/// These constructors pass a name or initial child layers straight to the container base.
		/// </summary>
		public CompositeDrawingLayer3D( string name )
			: base( name )
		{
		}

		public CompositeDrawingLayer3D( IEnumerable<IDrawingLayer<SceneObject>> childNodes )
			: base( childNodes )
		{
		}

		#endregion Constructors 
	}
}
