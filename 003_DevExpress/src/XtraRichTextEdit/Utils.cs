using System;
using System.Drawing;

namespace DevExpress.XtraRichTextEdit.Utils {
	#region Units
	/// <summary>
	/// Document units are 1/300 inch, the unit of GraphicsUnit.Document.
	/// </summary>
	public static class Units {
		const float DocumentsPerInch = 300f;
		public static int PixelsToDocuments(int value, float dpi) {
			// Math.Round goes to even on .5. At 96 dpi, 96 pixels give 300 and 1 pixel gives 3.
			return (int)Math.Round(value * DocumentsPerInch / dpi);
		}
		public static Size PixelsToDocuments(Size size, float dpiX, float dpiY) {
			return new Size(PixelsToDocuments(size.Width, dpiX), PixelsToDocuments(size.Height, dpiY));
		}
		public static Rectangle PixelsToDocuments(Rectangle rect, float dpiX, float dpiY) {
			return new Rectangle(PixelsToDocuments(rect.X, dpiX), PixelsToDocuments(rect.Y, dpiY), PixelsToDocuments(rect.Width, dpiX), PixelsToDocuments(rect.Height, dpiY));
		}
		public static int DocumentsToPixels(int value, float dpi) {
			// At 96 dpi, 300 document units give 96 pixels.
			return (int)Math.Round(value * dpi / DocumentsPerInch);
		}
	}
	#endregion
	#region Exceptions
	public static class Exceptions {
		public static void ThrowInternalException() {
			throw new InvalidOperationException("Internal error.");
		}
		public static void ThrowArgumentException(string propName, object val) {
			throw new ArgumentException(String.Format("The value '{0}' is not valid for {1}.", val, propName), propName);
		}
	}
	#endregion
}
