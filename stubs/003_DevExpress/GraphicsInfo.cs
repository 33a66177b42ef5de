// Stands in for the drawing utilities: a graphics cache and the shared screen graphics.
using System;
using System.Drawing;

namespace DevExpress.Utils.Drawing {
	public class GraphicsCache {
		readonly Graphics graphics;
		public GraphicsCache(Graphics graphics) {
			this.graphics = graphics;
		}
		public Graphics Graphics { get { return graphics; } }
	}
	/// <summary>
	/// A shared Graphics, counted: AddGraphics takes it, ReleaseGraphics gives it back.
	/// </summary>
	public class GraphicsInfo {
		public static readonly GraphicsInfo Default = new GraphicsInfo();
		int count;
		Graphics graphics;
		bool created;
		public Graphics Graphics { get { return graphics; } }
		/// <summary>
		/// The first call sets the Graphics: g, or a screen Graphics when g is null.
		/// </summary>
		public void AddGraphics(Graphics g) {
			if(count++ > 0) return;
			created = g == null;
			graphics = created ? Graphics.FromHwnd(IntPtr.Zero) : g;
		}
		/// <summary>
		/// The last call drops the Graphics, disposing it when AddGraphics made it.
		/// </summary>
		public void ReleaseGraphics() {
			if(count == 0 || --count > 0) return;
			if(created) graphics.Dispose();
			graphics = null;
		}
	}
}
