/*
 * A read-only control that shows RTF content. Properties and ViewInfo return the base objects cast
 * to the rich text types, so they are null when the base object has another type. LoadFile reads
 * the file content through a helper into EditValue, and LoadText sets EditValue to the given text
 * unchanged.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Accessibility;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraRichTextEdit;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls.Rtf;


namespace DevExpress.XtraEditors {
	[ToolboxItem(false), ToolboxBitmap(typeof(DocumentManager), "Bitmaps.RichTextEdit.bmp"), Description("Provides advanced text entry and editing features.")]
	public class RichTextEdit : BaseEdit {
		public RichTextEdit()
			: base() {
		}
		
		[Browsable(false)]
		public override string EditorTypeName { get { return "RichTextEdit"; } }
		
		[Category(CategoryName.Properties), Description(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new RepositoryItemRichTextEdit Properties { get { return base.Properties as RepositoryItemRichTextEdit; } }
		
		protected internal new RichTextEditViewInfo ViewInfo { get { return base.ViewInfo as RichTextEditViewInfo; } }
		public void LoadFile(string name) {
			// The file's content, not its name, becomes the edit value.
			EditValue = XtraRichTextEditHelper.GetStringFromFile(name);
		}
		public void LoadText(string text) {
			EditValue = text;
		}
	}
}
