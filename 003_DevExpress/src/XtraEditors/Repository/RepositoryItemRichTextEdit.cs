/*
 * Holds the settings of the rich text editor and registers the editor type with the editor
 * registry. The two indents set the margins inside the border, CustomHeight fixes the editor
 * height when it is 0 or more, and MaxHeight caps a measured height. Every setter clamps its value
 * and calls OnPropertiesChanged, and Assign copies all four values within one update. GetBrick
 * prints the value as RTF text with a one-pixel border and padding taken from the indents.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Accessibility;
using DevExpress.XtraEditors.Controls.Rtf;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraEditors.Repository {
	public class RepositoryItemRichTextEdit : DevExpress.XtraEditors.Repository.RepositoryItem {
		#region Fields
		int horzIndent;
		int vertIndent;
		int maxHeight;
		int customHeight;
		#endregion
		public RepositoryItemRichTextEdit()
			: base() {
			horzIndent = 4;
			vertIndent = 0;
			maxHeight = 250;
			// -1 means no fixed height, so the height is measured from the content.
			customHeight = -1;
			BestFitWidth = 200;
		}
		
		public override void Assign(RepositoryItem item) {
			RepositoryItemRichTextEdit source = item as RepositoryItemRichTextEdit;
			// BeginUpdate and EndUpdate bracket the copy so the changes are reported together;
			// EndUpdate runs even on the early return.
			BeginUpdate();
			try {
				base.Assign(item);
				// base.Assign still runs for another item type; only the settings specific to this
				// editor are skipped.
				if (source == null) return;
				// The fields are written directly, so the setters' clamping and change
				// notification are bypassed for each value.
				this.horzIndent = source.HorizontalIndent;
				this.vertIndent = source.VerticalIndent;
				this.maxHeight = source.MaxHeight;
				this.customHeight = source.CustomHeight;
			}
			finally {
				EndUpdate();
			}
		}
		
		[Browsable(false)]
		public override string EditorTypeName { get { return "RichTextEdit"; } }

		#region AutoHeight
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoHeight { get { return false; } }
		#endregion
		#region Indents

		[DefaultValue(4)]
		[Category(CategoryName.Appearance)]
		[Description("Gets or sets a horizontal margin between the border and text.")]
		public int HorizontalIndent {
			get { return horzIndent; }
			set {
				if(HorizontalIndent == value) return;
				horzIndent = value;
				// A negative indent is stored as 0, so setting -3 leaves no margin.
				if(horzIndent < 0) horzIndent = 0;
				OnPropertiesChanged();
			}
		}
		[DefaultValue(0), Category(CategoryName.Appearance)]
		[Description("Gets or sets a vertical margin between the border and text.")]
		public int VerticalIndent {
			get { return vertIndent; }
			set {
				if (VerticalIndent == value) return;
				vertIndent = value;
				if (vertIndent < 0) vertIndent = 0;
				OnPropertiesChanged();
			}
		}
		
		#endregion
		[Description("Gets or sets the editor's height."), Category(CategoryName.Appearance), DefaultValue(-1)]
		public int CustomHeight {
			get { return customHeight; }
			set {
				if(CustomHeight == value) return;
				customHeight = value;
				// Any value below -1 becomes -1, which turns the fixed height off; 0 and above are
				// used as the height.
				if(customHeight < -1) customHeight = -1;
				OnPropertiesChanged();
			}
		}
		[DefaultValue(250), Category(CategoryName.Appearance)]
		[Description("Gets or sets the editor's maximum height.")]
		public int MaxHeight {
			get { return maxHeight; }
			set {
				if(MaxHeight == value) return;
				maxHeight = value;
				// A negative maximum is stored as 0.
				if(maxHeight < 0) maxHeight = 0;
				OnPropertiesChanged();
			}
		}
		[Description("Gets whether the editor's value can be changed.")]
		public override bool Editable { get { return false; } }
		#region Registration
		static void RegisterRepositoryItemRichTextEdit() {
			// The Contains check keeps a second registration from adding a duplicate entry.
			if(EditorRegistrationInfo.Default.Editors.Contains("RichTextEdit")) return;
			EditorClassInfo info = new XtraEditors.Registrator.EditorClassInfo("RichTextEdit",
				typeof(DevExpress.XtraEditors.RichTextEdit),
				typeof(RepositoryItemRichTextEdit),
				typeof(RichTextEditViewInfo),
				new RichTextEditPainter(),
				true, null, typeof(TextEditAccessible));
			EditorRegistrationInfo.Default.Editors.Add(info);
		}
		static RepositoryItemRichTextEdit() {
			RegisterRepositoryItemRichTextEdit();
		}
		/// <summary>
		/// The body is empty; calling it runs the static constructor, which performs the
		/// registration once per application domain.
		/// </summary>
		public static new void Register() { }
		#endregion      
		
		#region IRichPrintable Members
		public override IVisualBrick GetBrick(PrintCellHelperInfo info) {
			IRichTextBrick brick = info.PS.CreateRichTextBrick();
			base.SetCommonBrickProperties(brick, info);
			brick.Sides = BorderSide.All;
			brick.BorderWidth = 1;
			// The print padding mirrors the on-screen margins: the horizontal indent on the two
			// sides and the vertical indent on top and bottom.
			brick.Padding = new PaddingInfo(HorizontalIndent, HorizontalIndent, VerticalIndent, VerticalIndent);
			brick.Hint = "";
			// A value that is not a string gives null RTF text.
			brick.RtfText = info.EditValue as string;
			return brick;
		}
		#endregion
	}
}
