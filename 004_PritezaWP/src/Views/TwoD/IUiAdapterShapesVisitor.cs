/*
 * Two double-dispatch interfaces over UI adapter shapes: a visitor with one Accept overload per
 * shape type, including EmptyShape, and a renderer with a smaller set of overloads.
 */
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD
{
	/// <summary>
	///     Visitor for ui adapter shapes to allow extensions based on their type.
	/// </summary>
	public interface IUiAdapterShapesVisitor
	{
		void Accept(IUiAdapterShape<AreaShape> polygon);
		void Accept(IUiAdapterShape<PolygonShape> polygon);

		void Accept(IUiAdapterShape<Pie> ellipse);

		void Accept(IUiAdapterShape<Path> path);

		void Accept(IUiAdapterShape<Image> image);

		void Accept(IUiAdapterShape<LineShape> line);

		void Accept(IUiAdapterShape<Text> text);

		void Accept(IUiAdapterShape<TheGridShape> grid);

		void Accept(EmptyShape emptyShape);
	}

	/// <summary>
	/// Has no Accept overload for AreaShape or LineShape adapters or for EmptyShape, unlike the
	/// visitor above.
	/// </summary>
	public interface IUiAdapterShapeRenderer
	{
		void Accept(IUiAdapterShape<PolygonShape> polygon);


		void Accept(IUiAdapterShape<Pie> ellipse);


		void Accept(IUiAdapterShape<Path> path);

		void Accept(IUiAdapterShape<Image> image);

		void Accept(IUiAdapterShape<Text> text);

		void Accept(IUiAdapterShape<TheGridShape> grid);

		/// <summary>
		/// Lets a renderer declare that it handles grid rendering itself.
		/// </summary>
		bool SupportsOwnGridRendering { get; }
	}
}
