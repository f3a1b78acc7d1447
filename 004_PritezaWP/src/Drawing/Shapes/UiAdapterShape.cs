/*
 * Wraps a drawing shape with an id, tags and z-order data for the UI layer, and forwards the
 * shape's change notifications through its own Changed event. Ids come from one static counter in
 * the non-generic base, so every generic instantiation draws from the same sequence. Equality and
 * hashing use only Id, so a copy that keeps its source's id counts as equal to it. EmptyShape is a
 * placeholder that has an id but no shape or tags.
 */
using System;
using System.Diagnostics;
using Alpha;
using Priteza.WP.Views.TwoD;
namespace Priteza.WP.Drawing.Shapes
{
	[DebuggerDisplay("{Id}: tags: {Tags}")]
	public class UiAdapterShape<TShape>: UiAdapterShapeBase, IUiAdapterShape<TShape>
		where TShape:IShape
	{
		/// <summary>
		/// Copies tags, Id, ZIndex and hint from the other adapter, and takes a fresh id only when
		/// newId is true. Unlike the other constructor, it does not hook the shape's Changed.
		/// </summary>
		public UiAdapterShape(TShape shape, IUiAdapterShape uiAdapterShape, bool newId = false)
		{
			Shape = shape;
			Tags = new ShapeTags();
			foreach (var tag in uiAdapterShape.Tags) Tags.Add(tag);
			Assign(uiAdapterShape);
			if (newId)
			{
				Id = NextId++;
			}
		}

		public UiAdapterShape(TShape shape, ZIndexHint zIndexHint, params IShapeTag[] tags)
		{
			Id = NextId++;
			Shape = shape;
			ZIndexHint = zIndexHint;
			Tags = new ShapeTags();
			foreach (var tag in tags) Tags.Add(tag);
			ChainChanges(shape);
		}

		private IChangeNotifier _notifier;

		private ZIndexHint _zIndexHint;

		public void UnsubscribeFromChangeNotifiers()
		{
			if (_notifier == null) return;
			// Clears the notifier's whole delegate, which also drops any other handler attached to
			// it.
			_notifier.Changed = null;
		}

		public long Id { get; private set; }

		public event ChangeNotificationListener<IUiAdapterShape> Changed;
		public TShape Shape { get; private set; }
		public ShapeTags Tags { get; private set; }


		public int ZIndex { get; set; }

		public ZIndexHint ZIndexHint
		{
			get { return _zIndexHint; }
			set
			{
				// Stores the new value before raising Changed, so a listener reading ZIndexHint
				// inside the handler sees the new value.
				if (_zIndexHint == value) return;
				_zIndexHint = value;
				Touch();
			}
		}

		IShape IUiAdapterShape.Shape { get { return Shape; } }

		public void Touch()
		{
			// Reads the event into a local first, so a handler removed between the null check and
			// the call cannot cause a null invocation.
			var c = Changed;
			if (c != null) c(this);
		}

		public void Visit(IUiAdapterShapesVisitor visitor)
		{
			// Matches the exact type argument, so a type derived from one of these still reaches
			// NotImplementedException.
			if (typeof(TShape) == (typeof (PolygonShape)))
				visitor.Accept((IUiAdapterShape<PolygonShape>) this);
			else if (typeof (TShape) == typeof (Pie))
				visitor.Accept((IUiAdapterShape<Pie>) this);
			else if (typeof (TShape) == typeof (Path))
				visitor.Accept((IUiAdapterShape<Path>) this);
			else if (typeof (TShape) == typeof (Image))
				visitor.Accept((IUiAdapterShape<Image>) this);
			else if (typeof (TShape) == typeof (LineShape))
				visitor.Accept((IUiAdapterShape<LineShape>) this);
			else if (typeof (TShape) == typeof (Text))
				visitor.Accept((IUiAdapterShape<Text>) this);
			else if (typeof (TShape) == typeof (TheGridShape))
				visitor.Accept((IUiAdapterShape<TheGridShape>) this);
			else if (typeof (TShape) == typeof (AreaShape))
				visitor.Accept((IUiAdapterShape<AreaShape>) this);
			else
				throw new NotImplementedException();
		}

		private void ChainChanges(IChangeNotifier notifier)
		{
			if (_notifier != null)
			{
				// Each instance may chain to only one notifier.
				throw new InvalidOperationException();
			}

			_notifier = notifier;
			// Assigns the handler rather than adding it, so it replaces whatever handler the shape
			// already had.
			notifier.Changed = OnChildChanged;
		}

		private void OnChildChanged(IChangeNotifier sender)
		{
			Touch();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			var o = obj as IUiAdapterShape;
			if (o != null) return o.Id == Id;
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}: tags: {1}", Id, Tags);
		}


		public void UpdateTags(params IShapeTag[] tags) {
			// Builds a new ShapeTags rather than clearing the old one, so code holding the
			// previous object keeps the old tags. Changed is not raised.
			Tags = new ShapeTags();
			foreach (var tag in tags) Tags.Add(tag);
		}
		private void Assign(IUiAdapterShape other)
		{
			Id = other.Id;
			ZIndex = other.ZIndex;
			// Writes the field directly, which bypasses the setter and so raises no Changed.
			_zIndexHint = other.ZIndexHint;
		}
	}
	
	public class UiAdapterShapeBase
	{
		protected static long NextId;
	}
	
	public class EmptyShape: IUiAdapterShape
	{
		public EmptyShape(long id)
		{
			Id = id;
		}
		public long Id { get; private set; }
		public event ChangeNotificationListener<IUiAdapterShape> Changed;

		public IShape Shape { get { return null; } }

		public int ZIndex { get; set; }

		public ZIndexHint ZIndexHint { get; set; }

		public ShapeTags Tags { get { return null; } }

		public void Visit(IUiAdapterShapesVisitor visitor)
		{
			visitor.Accept(this);
		}

		public void UnsubscribeFromChangeNotifiers()
		{}

		public void Touch()
		{}

		protected bool Equals(IUiAdapterShape other)
		{
			// Matches any IUiAdapterShape with the same Id, so an EmptyShape equals a real adapter
			// that has its id.
			return Id == other.Id;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (!(obj is IUiAdapterShape)) return false;
			return Equals((IUiAdapterShape) obj);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
