/*
 * A PDF layout cell that holds an image with its width, height, borders and brush, and takes part
 * in a cell visitor pattern.
 */
using Priteza.WP.Shared.Geometry;
using GalmeRel;

namespace Priteza.WP.Presentation.PdfOutput {
    public class ImageCell : ICell {
        public ITextureDescriptor Image;

        public ImageCell(int width, int height, 
                         ITextureDescriptor image, Float2 borders, Float4 brush) {
            Width = width;
            Height = height;
            Image = image;
            Brush = brush;
            Borders = borders;
        }


        #region ICell Members

        public Float2 Borders {
            get;
            set;
        }

        public int Width {
            get;
            set;
        }

        public int Height {
            get;
            set;
        }

        public Float4 Brush {
            get;
            set;
        }

        /// <summary>
        /// Double dispatch: passing this picks the visitor's Accept overload for ImageCell.
        /// </summary>
        public void Visit(ICellVisitor visitor) {
            visitor.Accept(this);
        }

        #endregion
    }
}
