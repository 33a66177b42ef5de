// Stands in for the editor framework's base editor control and its property categories.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors {
	/// <summary>
	/// An editor whose properties, view info and painter come from the registration of its EditorTypeName.
	/// </summary>
	public class BaseEdit : Control {
		RepositoryItem properties;
		BaseEditViewInfo viewInfo;
		object editValue;
		public BaseEdit() {
			SetStyle(ControlStyles.ResizeRedraw, true);
		}
		public virtual string EditorTypeName { get { return string.Empty; } }
		EditorClassInfo Info { get { return EditorRegistrationInfo.Default.Editors[EditorTypeName]; } }
		#region Properties and view info
		public RepositoryItem Properties {
			get {
				if(properties == null) {
					properties = (RepositoryItem)Activator.CreateInstance(Info.PropertiesType);
					properties.OwnerEdit = this;
				}
				return properties;
			}
		}
		public BaseEditViewInfo ViewInfo {
			get {
				if(viewInfo == null) {
					viewInfo = (BaseEditViewInfo)Activator.CreateInstance(Info.ViewInfoType, Properties);
					viewInfo.EditValue = editValue;
				}
				return viewInfo;
			}
		}
		public object EditValue {
			get { return editValue; }
			set {
				editValue = value;
				ViewInfo.EditValue = value;
				Invalidate();
			}
		}
		#endregion
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			ViewInfo.ClientRect = ClientRectangle;
			Info.Painter.Draw(new ControlGraphicsInfoArgs(ViewInfo, e.Graphics));
		}
	}
	public static class CategoryName {
		public const string Properties = "Properties";
		public const string Appearance = "Appearance";
	}
}
