using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraRichTextEdit;

namespace Example {
	/// <summary>
	/// The library's example: shows the RTF file named on the command line in a RichTextEdit sized
	/// to its text, and in an XtraRichTextEdit below it.
	/// </summary>
	static class Program {
		[STAThread]
		static void Main(string[] args) {
			// The host registers the editor before it makes one.
			RepositoryItemRichTextEdit.Register();
			Form form = new Form();
			form.Text = args[0];
			form.ClientSize = new Size(400, 500);
			RichTextEdit edit = new RichTextEdit();
			edit.Dock = DockStyle.Top;
			edit.LoadFile(args[0]);
			edit.Height = ((RichTextEditViewInfo)edit.ViewInfo).CalcHeight(form.ClientSize.Width);
			XtraRichTextEdit viewer = new XtraRichTextEdit();
			viewer.Dock = DockStyle.Fill;
			XtraRichTextEditHelper.LoadTextToDocumentManager(XtraRichTextEditHelper.GetStringFromFile(args[0]), viewer.DocumentManager);
			form.Controls.Add(viewer);
			form.Controls.Add(edit);
			Application.Run(form);
		}
	}
}
