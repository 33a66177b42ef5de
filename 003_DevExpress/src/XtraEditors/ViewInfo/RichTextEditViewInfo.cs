/*
 * Lays out a rich text editor and owns the RtfViewer that holds and formats its document. The
 * document area is the client rectangle shrunk by the indents, and it is converted to document
 * units for drawing with the Graphics DPI. The height calculations subtract the indents and one
 * pixel from the width, measure through the viewer, and add the vertical indents and one pixel
 * back. Changes to the edit value are passed on to the viewer.
 */
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Drawing;
using DevExpress.XtraRichTextEdit.Utils;
using DevExpress.XtraEditors.Controls.Rtf;

namespace DevExpress.XtraEditors.ViewInfo {
	public class RichTextEditViewInfo : BaseEditViewInfo, IHeightAdaptable {
		public RichTextEditViewInfo(RepositoryItem item) : base(item) { }

		RtfViewer viewer;
		/// <summary>
		/// The viewer is created on first use and kept for the life of this view info.
		/// </summary>
		protected RtfViewer Viewer {
			get {
				if (viewer == null) {
					viewer = new RtfViewer();
				}
				return viewer;
			}
		}
		public override bool RequireClipping { get { return true; } }
		public RtfViewer GetViewer() {
			// CheckReady runs before the painter uses the viewer to export.
			Viewer.CheckReady();
			return Viewer;
		}
		public Rectangle DocumentRect {
			get {
				Rectangle rect = ClientRect;
				// Inflate with negative values shrinks each side: a 200×100 client area with
				// indents 4 and 0 gives a 192×100 area starting 4 pixels to the right.
				rect.Inflate(-Item.HorizontalIndent, -Item.VerticalIndent);
				return rect;
			} 
		}
		internal void Update() {
			// Empties the column size so the next draw reformats the document at whatever width it
			// gets.
			Viewer.Printer.ClearColumns();
		}
		internal SizeF GetDocumentSize(Graphics g) {
			Rectangle rect = DocumentRect;
			return new SizeF(Units.PixelsToDocuments(rect.Width, g.DpiX), Units.PixelsToDocuments(rect.Height, g.DpiY));
		}
		internal RectangleF GetDocumentRectangle(Graphics g) {
			Rectangle rect = DocumentRect;
			SizeF size = GetDocumentSize(g);
			return new RectangleF(Units.PixelsToDocuments(rect.X, g.DpiX), Units.PixelsToDocuments(rect.Y, g.DpiY), size.Width, size.Height);
		}
		public new RepositoryItemRichTextEdit Item { get { return base.Item as RepositoryItemRichTextEdit; } }
		protected override void OnEditValueChanged() {
			base.OnEditValueChanged();
			Viewer.EditValue = EditValue;
		}
		int IHeightAdaptable.CalcHeight(GraphicsCache cache, int width) {
			// A CustomHeight of 0 or more is returned as it is, with no measuring.
			if (Item.CustomHeight >= 0) return Item.CustomHeight;
			// With width 200 and horizontal indent 4, the content is measured at 191 pixels; a
			// measured height of 50 with vertical indent 0 gives 51.
			return Viewer.GetEditorHeight(cache.Graphics,
				width - Item.HorizontalIndent * 2 - 1, Item.MaxHeight, 1f)
				+ Item.VerticalIndent * 2 + 1;
		}

		public int CalcHeight(int width) {
			int result = 0;
			// The shared Graphics is acquired here and released in finally, so every AddGraphics
			// is paired with ReleaseGraphics.
			GraphicsInfo.Default.AddGraphics(null);
			try {
				result = Viewer.GetEditorHeight(GraphicsInfo.Default.Graphics, 
					width - Item.HorizontalIndent * 2 - 1, Item.MaxHeight, 1f)
					+ Item.VerticalIndent * 2 + 1;
			}
			finally { GraphicsInfo.Default.ReleaseGraphics(); }
			return result;
		}
		public void LoadText(string text) {
			// Sets the viewer's value directly, without changing this view info's EditValue.
			Viewer.EditValue = text;
		}
	}
}
