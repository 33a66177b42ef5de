using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraRichTextEdit.Internal;

namespace DevExpress.XtraRichTextEdit {
	#region IBoxExporter
	public interface IBoxExporter {
		void ExportRow(Row row);
	}
	#endregion
	#region DocumentPrinter
	/// <summary>
	/// Lays the document out in columns of ColumnSize, in document units, and exports the result.
	/// </summary>
	public class DocumentPrinter : IDisposable {
		BackgroundFormatter formatter;
		public DocumentPrinter(DocumentManager documentManager) {
			formatter = new BackgroundFormatter(documentManager);
		}
		/// <summary>
		/// Releases the layout and its screen Graphics.
		/// </summary>
		public void Dispose() {
			formatter.Dispose();
		}
		public Size ColumnSize {
			get { return formatter.DocumentFormatter.ColumnsController.Size; }
			set { formatter.DocumentFormatter.ColumnsController.Size = value; }
		}
		public void Format() {
			formatter.NotifyDocumentChanged(new DocumentPosition(), new DocumentPosition(), DocumentChangeConsequences.RecalcAllPrimaryFormatting);
		}
		/// <summary>
		/// Returns the height of the laid-out document, at most maxHeight. The layout measures in
		/// document units, the unit graphics is set to.
		/// </summary>
		public int Format(Graphics graphics, int maxHeight) {
			Format();
			ColumnCollection columns = formatter.DocumentFormatter.ColumnsController.Columns;
			Column column = columns[columns.Count - 1];
			int height = column.Rows.Count == 0 ? column.Bounds.Top : column.Rows[column.Rows.Count - 1].Bounds.Bottom;
			return Math.Min(height, maxHeight);
		}
		public void Export(IBoxExporter exporter) {
			formatter.BeginDocumentRendering();
			try {
				formatter.DocumentFormatter.ColumnsController.Columns.ExportTo(exporter);
			}
			finally {
				formatter.EndDocumentRendering();
			}
		}
	}
	#endregion
}
namespace DevExpress.XtraRichTextEdit.Drawing {
	#region GraphicsBoxExporter
	/// <summary>
	/// Draws rows on a Graphics set to document units, moved to bounds' origin, scaled, and
	/// clipped to bounds and smoothed until it is disposed. The clip, the text and its lines are all given in
	/// the page unit, as not every GDI+ converts a pixel clip or a string's position.
	/// </summary>
	public class GraphicsBoxExporter : IBoxExporter, IDisposable {
		Graphics graphics;
		RectangleF bounds;
		float scale;
		Region oldClip;
		SmoothingMode oldSmoothingMode;
		public GraphicsBoxExporter(DocumentManager documentManager, Graphics graphics, RectangleF bounds, float scale) {
			this.graphics = graphics;
			this.bounds = bounds;
			this.scale = scale;
			oldClip = graphics.Clip;
			oldSmoothingMode = graphics.SmoothingMode;
			graphics.SetClip(bounds);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
		}
		public void ExportRow(Row row) {
			foreach (Box box in row.Boxes) {
				RectangleF rect = new RectangleF(bounds.X + box.Bounds.X * scale, bounds.Y + box.Bounds.Y * scale, box.Bounds.Width * scale, box.Bounds.Height * scale);
				InlinePictureRange picture = box.Range as InlinePictureRange;
				if (picture != null)
					graphics.DrawImage(picture.Image, rect);
				else
					DrawText(box.Text, (TextRange)box.Range, rect);
			}
		}
		void DrawText(string text, TextRange range, RectangleF rect) {
			if (!range.BackColor.IsEmpty)
				Fill(range.BackColor, rect);
			Color foreColor = range.ForeColor.IsEmpty ? Color.Black : range.ForeColor;
			using (Font font = range.CreateFont(scale))
			using (GraphicsPath path = new GraphicsPath()) {
				FontFamily family = font.FontFamily;
				float size = font.SizeInPoints * 300f / 72f;
				float baseline = rect.Y + PrintParagraphFormatter.GetBaseline(font);
				path.AddString(text, family, (int)(font.Style & (FontStyle.Bold | FontStyle.Italic)), size, rect.Location, PrintParagraphFormatter.TextFormat);
				using (Brush brush = new SolidBrush(foreColor))
					graphics.FillPath(brush, path);
				if (range.FontUnderlineType != 0)
					Fill(range.UnderlineColor.IsEmpty ? foreColor : range.UnderlineColor, new RectangleF(rect.X, baseline + size / 10, rect.Width, size / 16));
				if (range.FontStrikeoutType != 0)
					Fill(range.StrikeoutColor.IsEmpty ? foreColor : range.StrikeoutColor, new RectangleF(rect.X, baseline - size / 4, rect.Width, size / 16));
			}
		}
		void Fill(Color color, RectangleF rect) {
			using (Brush brush = new SolidBrush(color))
				graphics.FillRectangle(brush, rect);
		}
		public void Dispose() {
			graphics.Clip = oldClip;
			graphics.SmoothingMode = oldSmoothingMode;
		}
	}
	#endregion
}
