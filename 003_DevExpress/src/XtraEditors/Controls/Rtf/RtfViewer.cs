/*
 * Holds an edit value and lazily loads it as text into a DocumentManager, rebuilding the importer
 * and printer around that manager, so that GetEditorHeight measures the current value.
 */
using System;
using DevExpress.XtraRichTextEdit;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Design;
using DevExpress.XtraRichTextEdit.Drawing;
using System.Drawing;
namespace DevExpress.XtraEditors.Controls.Rtf {
	public class RtfViewer {
		DocumentManager doc;
		RtfImporter importer;
		VirtualDocumentPrinter printer;
		bool isReady = false;
		object editValue;
		public RtfViewer() {
			this.doc = new DocumentManager();
			CreateSubsidiaryElements();
		}
		void CreateSubsidiaryElements() {
			this.importer = new RtfImporter(doc);
			this.printer = new VirtualDocumentPrinter(doc);
		}
		public bool IsReady {
			get { return isReady; }
			set { isReady = value; }
		}
		public DocumentManager DocumentManager { get { return doc; } }
		public VirtualDocumentPrinter Printer { get { return printer; } }
		public void Clear() {
			this.isReady = false;
			this.doc.Clear();
			// The old printer is disposed and a new one is created on the same, now cleared,
			// document.
			this.printer.Dispose();
			CreateSubsidiaryElements();
		}
		public object EditValue {
			get { return editValue; }
			set {
				// DBNull is stored as null, and the check below compares object references, so a
				// new but equal string still forces a reload.
				if (value == DBNull.Value)
					value = null;
				if (EditValue == value) return;
				editValue = value;
				this.isReady = false;
			}
		}
		public void CheckReady() {
			if (IsReady) return;
			// Reloads only when the value changed or IsReady was cleared; a null value leaves the
			// document empty.
			Clear();
			if (EditValue == null) return;
			LoadText(EditValue.ToString());
		}
		public int GetEditorHeight(Graphics graphics, int width, int maxHeight, float scaleFactor) {
			CheckReady();
			return Printer.GetEditorHeight(graphics, width, maxHeight, scaleFactor);
		}
		protected void LoadText(string text) {
			XtraRichTextEditHelper.LoadTextToDocumentManager(text, doc);
			isReady = true;
		}
	}
}
