/*
 * Paints a rich text document on a WinForms control and lays out its paragraphs row by row. On
 * each paint the control switches the Graphics to document units, sizes the columns to the client
 * area, and requests full reformatting inside an update bracket. It then exports the formatted
 * columns to the Graphics. DocumentFormatter is a state machine whose states share its
 * ParagraphIndex: each FormatNextRow call moves through begin, continue and end states for each
 * paragraph until the final state.
 */
#region Using Directives


using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.XtraRichTextEdit;
using DevExpress.XtraRichTextEdit.Internal;
using DevExpress.XtraRichTextEdit.Drawing;
using DevExpress.XtraRichTextEdit.Utils;

#endregion
namespace DevExpress.XtraRichTextEdit {
	[ToolboxItem(false), ComVisible(false)]
	public class XtraRichTextEdit : Control {
		/// <summary>
		/// Set in Dispose's finally block, so it reads true even if disposing a member threw.
		/// </summary>
		bool isDisposed = false;
		DocumentManager documentManager;
		BackgroundFormatter formatter;
		public XtraRichTextEdit() {
			Initialize();
		}
		internal bool InnerIsDisposed { get { return isDisposed; } }
		#region Public API
		public DocumentManager DocumentManager { get { return documentManager; } }
		internal BackgroundFormatter Formatter { get { return formatter; } }
		protected internal virtual void Initialize() {
			// Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
			// repaints on every resize so the layout follows the new client size.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			documentManager = new DocumentManager();
			formatter = new BackgroundFormatter(documentManager);
		}
		protected override void Dispose(bool disposing) {
			try {
				// The formatter is disposed before the document manager it was built on; nulling
				// both makes a second Dispose call skip them.
				if (formatter != null) {
					formatter.Dispose();
					formatter = null;
				}
				if (documentManager != null) {
					documentManager.Dispose();
					documentManager = null;
				}
			}
			finally {
				base.Dispose(disposing);
				isDisposed = true;
			}
		}
		#endregion
		#region paint
		protected override void OnPaint(PaintEventArgs e) {
			Graphics graphics = e.Graphics;
			// Client bounds are converted with the device DPI to match the Document page unit set
			// next; the old unit is restored in finally so base.OnPaint sees the original state.
			Rectangle bounds = Units.PixelsToDocuments(ClientRectangle, graphics.DpiX, graphics.DpiY);
			GraphicsUnit oldGraphicsPageUnit = graphics.PageUnit;
			graphics.PageUnit = GraphicsUnit.Document;
			graphics.ResetTransform();
			try {
				DrawDocument(graphics, bounds);
			} finally {
				graphics.PageUnit = oldGraphicsPageUnit;
				graphics.ResetTransform();
			}
			base.OnPaint(e);
		}
		#endregion
		protected internal virtual void DrawDocument(Graphics gr, Rectangle bounds) {
			BeginDocumentUpdate();
			try {
				// The column size is changed inside an update bracket and followed by a request to
				// recalc all primary formatting; EndDocumentUpdate runs in finally so the bracket
				// stays balanced if either step throws.
				Formatter.DocumentFormatter.ColumnsController.Size = bounds.Size;
				this.NotifyDocumentChanged(DocumentChangeConsequences.RecalcAllPrimaryFormatting);
			}finally {
				EndDocumentUpdate();	
			}
			Formatter.BeginDocumentRendering();
			try {
				using (GraphicsBoxExporter exporter = new GraphicsBoxExporter(documentManager, gr, bounds, 1.0f)) {
					Formatter.DocumentFormatter.ColumnsController.Columns.ExportTo(exporter);
				}
			} finally {
				Formatter.EndDocumentRendering();
			}
		}
		#region Formatting
		public void BeginDocumentUpdate() {
			Formatter.BeginDocumentUpdate();
		}
		public void NotifyDocumentChanged(DocumentChangeConsequences consequences) {
			// DocumentPosition has no members, so the two fresh positions carry no range; only
			// consequences describes the change.
			Formatter.NotifyDocumentChanged(new DocumentPosition(), new DocumentPosition(), consequences);
		}
		public void EndDocumentUpdate() {
			Formatter.EndDocumentUpdate();
		}
		#endregion
	}
	public class DocumentPosition {
	}
	/// <summary>
	/// Lays out columns as a single vertical stack of the current Size; every column it creates is
	/// kept in Columns, which DrawDocument exports.
	/// </summary>
	public class TestColumnsController : ColumnsController {
		ColumnCollection columns = new ColumnCollection();
		Size size;
		public Size Size { get { return size; } set { size = value; } }
		/// <summary>
		/// The first column starts at (0,0) and each later one starts at the bottom of the previous
		/// one, so with Size 600x800 the second column spans y 800 to 1600.
		/// </summary>
		public override Column GetNextColumn(Column column) {
			Column result = new Column();
			if (column == null)
				result.Bounds = new Rectangle(0, 0, size.Width, size.Height);
			else
				result.Bounds = new Rectangle(0, column.Bounds.Bottom, size.Width, size.Height);
			columns.Add(result);
			return result;
		}
		public ColumnCollection Columns { get { return columns; } }
	}
	#region DocumentFormatter and States
	public class DocumentFormatter : IDisposable {
		DocumentManager documentManager;
		RowsController rowsController;
		TestColumnsController columnsController;
		PrintParagraphFormatter paragraphFormatter;
		DocumentFormatterState state;
		Graphics graphics;
		/// <summary>
		/// Starts at -1 because the constructor enters BeginParagraphFormatting, which raises it to
		/// 0 for the first paragraph.
		/// </summary>
		int paragraphIndex = -1;
		public DocumentFormatter(DocumentManager documentManager) {
			if (documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			// Formatting measures against a screen Graphics from a null window handle, set to
			// Document units of 1/300 inch.
			graphics = Graphics.FromHwnd(IntPtr.Zero);
			graphics.PageUnit = GraphicsUnit.Document;
			this.documentManager = documentManager;
			columnsController = new TestColumnsController();
			rowsController = new RowsController(columnsController);
			rowsController.Init();
			paragraphFormatter = new PrintParagraphFormatter(documentManager, rowsController, graphics);
			ChangeState(DocumentFormatterStateType.BeginParagraphFormatting);
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public ParagraphFormatter ParagraphFormatter { get { return paragraphFormatter; } }
		public int ParagraphIndex { get { return paragraphIndex; } set { paragraphIndex = value; } }
		public TestColumnsController ColumnsController { get { return columnsController; } }
		/// <summary>
		/// Releases the screen device context the measurement used.
		/// </summary>
		public void Dispose() {
			graphics.Dispose();
		}
		/// <summary>
		/// Runs state steps until one returns Finish, which happens when a continue step stops or a
		/// paragraph ends; the result is Finish only if that leaves the final state, so callers
		/// repeat until Finish.
		/// </summary>
		public FormattingProcess FormatNextRow() {
			do {
			}
			while (state.FormatNextRow() != FormattingProcess.Finish);
			if (state.Type == DocumentFormatterStateType.Final)
				return FormattingProcess.Finish;
			return FormattingProcess.Continue;
		}
		/// <summary>
		/// Each BeginParagraphFormatting transition advances ParagraphIndex, so the next state
		/// reads the paragraph about to be formatted; unknown values go to
		/// Exceptions.ThrowInternalException.
		/// </summary>
		protected internal virtual void ChangeState(DocumentFormatterStateType stateType) {
			switch (stateType) {
				case DocumentFormatterStateType.BeginParagraphFormatting:
					state = new BeginParagraphFormatting(this);
					paragraphIndex++;
					break;
				case DocumentFormatterStateType.ContinueParagraphFormatting:
					state = new ContinueParagraphFormatting(this);
					break;
				case DocumentFormatterStateType.EndParagraphFormatting:
					state = new EndParagraphFormatting(this);
					break;
				case DocumentFormatterStateType.Final:
					state = new DocumentFormattingFinished(this);
					break;
				default:
					Exceptions.ThrowInternalException();
					break;
			}
		}
	}
	public abstract class DocumentFormatterState {
		DocumentFormatter formatter;
		#region Properties
		public abstract DocumentFormatterStateType Type { get;}
		protected DocumentFormatter Formatter { get { return formatter; } }
		#endregion
		public abstract FormattingProcess FormatNextRow();
		protected DocumentFormatterState(DocumentFormatter formatter) {
			if (formatter == null)
				Exceptions.ThrowArgumentException("formatter", formatter);
			this.formatter = formatter;
		}
	}
	public class BeginParagraphFormatting : DocumentFormatterState {
		public BeginParagraphFormatting(DocumentFormatter formatter) : base(formatter) {
		}
		public override DocumentFormatterStateType Type { get { return DocumentFormatterStateType.BeginParagraphFormatting; } }
		/// <summary>
		/// Opens the paragraph at ParagraphIndex for the paragraph formatter and hands over to the
		/// continue state within the same FormatNextRow call.
		/// </summary>
		public override FormattingProcess FormatNextRow() {
			PieceTable pieceTable = Formatter.DocumentManager.PieceTable;
			ParagraphIterator iterator = new ParagraphIterator(pieceTable.Paragraphs[Formatter.ParagraphIndex], pieceTable);
			Formatter.ParagraphFormatter.BeginParagraphFormatting(iterator);
			Formatter.ChangeState(DocumentFormatterStateType.ContinueParagraphFormatting);
			return FormattingProcess.Continue;
		}
	}
	public class ContinueParagraphFormatting : DocumentFormatterState {
		public ContinueParagraphFormatting(DocumentFormatter formatter) : base(formatter) {
		}
		public override DocumentFormatterStateType Type { get { return DocumentFormatterStateType.ContinueParagraphFormatting; } }
		public override FormattingProcess FormatNextRow() {
			// A Finish from the paragraph formatter passes control to the end state and keeps the
			// loop going; otherwise this call stops and the next call resumes in this state.
			if (Formatter.ParagraphFormatter.FormatNextRow() == FormattingProcess.Finish) {
				Formatter.ChangeState(DocumentFormatterStateType.EndParagraphFormatting);
				return FormattingProcess.Continue;
			}
			else
				return FormattingProcess.Finish;
		}
	}
	public class EndParagraphFormatting : DocumentFormatterState {
		public EndParagraphFormatting(DocumentFormatter formatter) : base(formatter) {
		}
		public override DocumentFormatterStateType Type { get { return DocumentFormatterStateType.EndParagraphFormatting; } }
		public override FormattingProcess FormatNextRow() {
			Formatter.ParagraphFormatter.EndParagraphFormatting();
			// With 3 paragraphs, finishing index 2 gives 3 >= 3 and moves to Final; earlier
			// indexes move on to the next Begin state.
			if (Formatter.ParagraphIndex + 1 >= Formatter.DocumentManager.PieceTable.Paragraphs.Count)
				Formatter.ChangeState(DocumentFormatterStateType.Final);
			else
				Formatter.ChangeState(DocumentFormatterStateType.BeginParagraphFormatting);
			return FormattingProcess.Finish;
		}
	}
	public class DocumentFormattingFinished : DocumentFormatterState {
		public DocumentFormattingFinished(DocumentFormatter formatter) : base(formatter) {
		}
		public override DocumentFormatterStateType Type { get { return DocumentFormatterStateType.Final; } }
		/// <summary>
		/// Stays final: every later call returns Finish.
		/// </summary>
		public override FormattingProcess FormatNextRow() {
			return FormattingProcess.Finish;
		}
	}
	#endregion
}
