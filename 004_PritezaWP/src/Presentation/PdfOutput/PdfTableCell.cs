/*
 * A table cell with size, brush and borders, dispatched to a visitor that has one Accept overload
 * per concrete cell type.
 */
using GalmeRel;

namespace Priteza.WP.Presentation.PdfOutput
{
    public interface ICell
    {
        int Width { get; set; }
        int Height { get; set; }

        Float4 Brush { get; set; }

        Float2 Borders { get; set; }

        void Visit(ICellVisitor visitor);
    }

    public interface ICellVisitor
    {
        void Accept(TextCell cell);
        void Accept(ImageCell cell);
    }
}
