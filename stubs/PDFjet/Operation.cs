// Stands in for PDFjet.NET's Operation constants: how Page.DrawPath paints.
namespace PDFjet.NET
{
	public static class Operation
	{
		public const char STROKE = 'S';
		public const char FILL = 'f';
	}
}
