/*
 * Holds header cells and rows of cells describing a table for PDF output.
 */
using System.Collections.Generic;

namespace Priteza.WP.Presentation.PdfOutput
{
    public class Table
    {
        public readonly List<List<ICell>> Rows = new List<List<ICell>>();
        public readonly List<ICell> Headers = new List<ICell>();
    }
}
