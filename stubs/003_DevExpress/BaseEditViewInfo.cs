// Stands in for the editor framework's view info: what an editor shows and where.
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo {
	public class BaseEditViewInfo {
		readonly RepositoryItem item;
		object editValue;
		public BaseEditViewInfo(RepositoryItem item) {
			this.item = item;
		}
		public RepositoryItem Item { get { return item; } }
		public object EditValue {
			get { return editValue; }
			set {
				editValue = value;
				OnEditValueChanged();
			}
		}
		protected virtual void OnEditValueChanged() { }
		/// <summary>
		/// The editor's client area, set before each paint.
		/// </summary>
		public Rectangle ClientRect { get; set; }
		/// <summary>
		/// Whether the painter clips drawing to ClientRect.
		/// </summary>
		public virtual bool RequireClipping { get { return false; } }
	}
	/// <summary>
	/// A view info that can tell the height it needs for a width.
	/// </summary>
	public interface IHeightAdaptable {
		int CalcHeight(GraphicsCache cache, int width);
	}
}
