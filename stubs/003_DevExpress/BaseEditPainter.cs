// Stands in for the editor framework's painter and its paint arguments.
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing {
	public class BaseEditPainter {
		/// <summary>
		/// Draws the content, clipped to the client area when the view info asks, and restores the graphics after.
		/// </summary>
		public void Draw(ControlGraphicsInfoArgs info) {
			GraphicsState state = info.Graphics.Save();
			try {
				if(info.ViewInfo.RequireClipping) info.Graphics.SetClip(info.ViewInfo.ClientRect, CombineMode.Intersect);
				DrawContent(info);
			}
			finally {
				info.Graphics.Restore(state);
			}
		}
		protected virtual void DrawContent(ControlGraphicsInfoArgs info) {
			info.Graphics.FillRectangle(SystemBrushes.Window, info.ViewInfo.ClientRect);
		}
	}
	public class ControlGraphicsInfoArgs {
		readonly BaseEditViewInfo viewInfo;
		readonly Graphics graphics;
		public ControlGraphicsInfoArgs(BaseEditViewInfo viewInfo, Graphics graphics) {
			this.viewInfo = viewInfo;
			this.graphics = graphics;
		}
		public BaseEditViewInfo ViewInfo { get { return viewInfo; } }
		public Graphics Graphics { get { return graphics; } }
	}
}
