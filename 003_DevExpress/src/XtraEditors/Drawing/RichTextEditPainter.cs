/*
 * Draws a rich text editor's content after the base editor painting. The Graphics is switched to
 * document units with an identity transform, and the view info's viewer exports its document into
 * the indented document rectangle. The caller's page unit and transform are restored even if the
 * export throws.
 */
using System.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraRichTextEdit.Drawing;
using DevExpress.XtraRichTextEdit.Utils;
using DevExpress.XtraPrinting;
using System.Drawing.Drawing2D;


namespace DevExpress.XtraEditors.Drawing {
	public class RichTextEditPainter : BaseEditPainter {
		protected override void DrawContent(ControlGraphicsInfoArgs info) {
			base.DrawContent(info);
			DrawRTF(info.ViewInfo as RichTextEditViewInfo, info.Graphics);
		}

		public static void DrawRTF(RichTextEditViewInfo vi, Graphics gr) {
			// A view info of another type reaches here as null from the cast in DrawContent, and
			// nothing is drawn.
			if(vi == null) return;
			GraphicsUnit old_page_unit = gr.PageUnit;
			gr.PageUnit = GraphicsUnit.Document;
			Matrix old_transform = gr.Transform;
			gr.ResetTransform();
			try {
				DevExpress.XtraEditors.Controls.Rtf.RtfViewer viewer = vi.GetViewer();
				using(GraphicsBoxExporter exporter = new GraphicsBoxExporter(viewer.DocumentManager, gr, vi.GetDocumentRectangle(gr), 1f))
					viewer.Printer.Export2(gr, exporter, vi.GetDocumentSize(gr).ToSize());
			} finally {
				gr.PageUnit = old_page_unit;
				gr.Transform = old_transform;
				// The Transform getter returned a copy, so once it has been written back the copy
				// can be disposed.
				old_transform.Dispose();
			}
		}
	}
}
