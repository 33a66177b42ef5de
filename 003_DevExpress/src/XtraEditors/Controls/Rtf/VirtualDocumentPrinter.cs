/*
 * Measures and draws a rich text document in a column whose size is given in screen pixels.
 * GetEditorHeight converts a pixel width and maximum height to document units, formats the
 * document into that column and returns the measured height in pixels. Export2 then exports the
 * formatted boxes, reformatting first only when the column width has changed. ClearColumns empties
 * the column size so that the next Export2 reformats.
 */
using System;
using System.Drawing;
using DevExpress.XtraRichTextEdit;
using DevExpress.XtraRichTextEdit.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraEditors.Controls.Rtf {
	public class VirtualDocumentPrinter : DocumentPrinter {
		public VirtualDocumentPrinter(DocumentManager docManager) : base(docManager) { }

		public Size VirtualColumnSize {
			get { return ColumnSize; }
			set {
				if (ColumnSize.Equals(value))
					return;
				ColumnSize = value;
			}
		}
		/// <summary>
		/// Set by GetEditorHeight after its first format; from then on Export2 reformats with the
		/// given Graphics and the column height instead of the parameterless Format.
		/// </summary>
		bool formatPerform = false;

		public void Export2(Graphics graphics, IBoxExporter exporter, Size columnSize) {
			int oldWidth = ColumnSize.Width;
			VirtualColumnSize = columnSize;
			// Only a width change reformats, so a new height alone keeps the current layout; after
			// ClearColumns the old width is 0, so any positive width reformats.
			if (oldWidth != ColumnSize.Width) {
				if (formatPerform)
					Format(graphics, ColumnSize.Height);
				else
					Format();
			}
			base.Export(exporter);
		}
		internal int GetEditorHeight(Graphics graphics, int width, int maxHeight, float scaleFactor) {
			GraphicsUnit old_page_unit = graphics.PageUnit;
			// GraphicsUnit.Document is 1/300 inch, and the identity transform keeps the
			// measurement free of any scroll or scale offset; both settings are restored in
			// finally.
			graphics.PageUnit = GraphicsUnit.Document;
			System.Drawing.Drawing2D.Matrix old_transform = graphics.Transform;
			graphics.ResetTransform();
			try {
				Size size = Units.PixelsToDocuments(new Size(width, maxHeight), graphics.DpiX, graphics.DpiY);
				ColumnSize = size;
				int measuredHeight = Format(graphics, size.Height);
				formatPerform = true;
				return Units.DocumentsToPixels(measuredHeight, graphics.DpiY);
			}
			finally {
				graphics.PageUnit = old_page_unit;
				graphics.Transform = old_transform;
			}
		}
		internal void ClearColumns() {
			VirtualColumnSize = Size.Empty;
		}
	}
}
