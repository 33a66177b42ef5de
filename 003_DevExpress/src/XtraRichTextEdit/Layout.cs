using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Threading;
using DevExpress.XtraRichTextEdit.Utils;

namespace DevExpress.XtraRichTextEdit {
	#region Enums
	public enum FormattingProcess {
		Continue,
		Finish
	}
	public enum DocumentFormatterStateType {
		BeginParagraphFormatting,
		ContinueParagraphFormatting,
		EndParagraphFormatting,
		Final
	}
	[Flags]
	public enum DocumentChangeConsequences {
		None = 0,
		RecalcAllPrimaryFormatting = 1
	}
	#endregion
	#region Layout boxes
	/// <summary>
	/// A word of a text range, or an inline picture, placed on a row. Bounds are in document units.
	/// </summary>
	public class Box {
		public Range Range { get; set; }
		public string Text { get; set; }
		public Rectangle Bounds { get; set; }
		internal int Ascent { get; set; }
	}
	public class Row {
		List<Box> boxes = new List<Box>();
		public Rectangle Bounds { get; set; }
		public List<Box> Boxes { get { return boxes; } }
	}
	public class Column {
		List<Row> rows = new List<Row>();
		public Rectangle Bounds { get; set; }
		public List<Row> Rows { get { return rows; } }
	}
	public class ColumnCollection : List<Column> {
		public void ExportTo(IBoxExporter exporter) {
			foreach (Column column in this)
				foreach (Row row in column.Rows)
					exporter.ExportRow(row);
		}
	}
	#endregion
	#region Controllers
	public abstract class ColumnsController {
		/// <summary>
		/// The column that follows column, or the first one when column is null.
		/// </summary>
		public abstract Column GetNextColumn(Column column);
	}
	/// <summary>
	/// Stacks rows in a column and asks for the next column when one is full. An empty column
	/// takes any row, so a row taller than a column still finds a place.
	/// </summary>
	public class RowsController {
		ColumnsController columnsController;
		Column column;
		public RowsController(ColumnsController columnsController) {
			this.columnsController = columnsController;
		}
		/// <summary>
		/// The first column is asked for when the first row needs it, once its size is known.
		/// </summary>
		public void Init() {
			column = null;
		}
		public Column Column {
			get {
				if (column == null)
					column = columnsController.GetNextColumn(null);
				return column;
			}
		}
		public void AddRow(Row row, int height) {
			List<Row> rows = Column.Rows;
			int top = rows.Count == 0 ? column.Bounds.Top : rows[rows.Count - 1].Bounds.Bottom;
			if (rows.Count > 0 && top + height > column.Bounds.Bottom) {
				column = columnsController.GetNextColumn(column);
				top = column.Bounds.Top;
			}
			row.Bounds = new Rectangle(column.Bounds.Left, top, column.Bounds.Width, height);
			column.Rows.Add(row);
		}
	}
	#endregion
	#region Paragraph formatting
	/// <summary>
	/// Walks the ranges of one paragraph, up to its mark.
	/// </summary>
	public class ParagraphIterator {
		Paragraph paragraph;
		PieceTable pieceTable;
		int rangeIndex;
		public ParagraphIterator(Paragraph paragraph, PieceTable pieceTable) {
			this.paragraph = paragraph;
			this.pieceTable = pieceTable;
			rangeIndex = paragraph.FirstRangeIndex - 1;
		}
		public bool MoveNext() {
			return ++rangeIndex < paragraph.LastRangeIndex;
		}
		public Range Range { get { return pieceTable.Ranges[rangeIndex]; } }
		public string Text { get { return pieceTable.GrowBuffer.ToString(Range.StartIndex, Range.Length); } }
	}
	public abstract class ParagraphFormatter {
		public abstract void BeginParagraphFormatting(ParagraphIterator iterator);
		/// <summary>
		/// Lays out the next row; Finish when the paragraph has none left.
		/// </summary>
		public abstract FormattingProcess FormatNextRow();
		public abstract void EndParagraphFormatting();
	}
	/// <summary>
	/// Breaks a paragraph into words measured with its Graphics, and fills each row with the words
	/// that fit the column's width; a row holds at least one word. Words of different sizes share
	/// one baseline.
	/// </summary>
	public class PrintParagraphFormatter : ParagraphFormatter {
		internal static readonly StringFormat TextFormat = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap };
		RowsController rowsController;
		Graphics graphics;
		List<Box> boxes = new List<Box>();
		int nextBox;
		bool hasRows;
		public PrintParagraphFormatter(DocumentManager documentManager, RowsController rowsController, Graphics graphics) {
			this.rowsController = rowsController;
			this.graphics = graphics;
		}
		public override void BeginParagraphFormatting(ParagraphIterator iterator) {
			boxes.Clear();
			nextBox = 0;
			hasRows = false;
			while (iterator.MoveNext()) {
				InlinePictureRange picture = iterator.Range as InlinePictureRange;
				if (picture != null) {
					int height = Units.PixelsToDocuments(picture.Image.Height, picture.Image.VerticalResolution);
					AddBox(picture, null, Units.PixelsToDocuments(picture.Image.Width, picture.Image.HorizontalResolution), height, height);
				}
				TextRange range = iterator.Range as TextRange;
				if (range != null)
					AddWords(range, range.AllCaps ? iterator.Text.ToUpper() : iterator.Text);
			}
			// An empty paragraph still takes a row of the default font's height.
			if (boxes.Count == 0)
				AddWords(new TextRange(), String.Empty);
		}
		/// <summary>
		/// Widths are measured in pixels and converted, as not every GDI+ measures in the page unit.
		/// </summary>
		void AddWords(TextRange range, string text) {
			GraphicsUnit pageUnit = graphics.PageUnit;
			using (Font font = range.CreateFont(1f)) {
				float height = font.GetHeight(graphics);
				int ascent = (int)GetBaseline(font);
				if (range.Script != CharacterFormattingScript.Normal)
					ascent += (int)(height / 3) * (range.Script == CharacterFormattingScript.Superscript ? 1 : -1);
				graphics.PageUnit = GraphicsUnit.Pixel;
				foreach (Match word in Regex.Matches(text, @"\s*\S+\s*|\s+|^$"))
					AddBox(range, word.Value, Units.PixelsToDocuments((int)Math.Ceiling(graphics.MeasureString(word.Value, font, PointF.Empty, TextFormat).Width), graphics.DpiX), (int)Math.Ceiling(height), ascent);
				graphics.PageUnit = pageUnit;
			}
		}
		/// <summary>
		/// The distance, in document units, from where a string in font is drawn down to the baseline
		/// that GDI+ draws its glyphs on: the foot of a flat-based capital, as not every GDI+ draws
		/// them on the baseline that the family's cell ascent gives.
		/// </summary>
		internal static float GetBaseline(Font font) {
			using (GraphicsPath path = new GraphicsPath()) {
				path.AddString("H", font.FontFamily, (int)(font.Style & (FontStyle.Bold | FontStyle.Italic)), font.SizeInPoints * 300f / 72f, PointF.Empty, TextFormat);
				return path.GetBounds().Bottom;
			}
		}
		void AddBox(Range range, string text, int width, int height, int ascent) {
			Box box = new Box();
			box.Range = range;
			box.Text = text;
			box.Bounds = new Rectangle(0, 0, width, height);
			box.Ascent = ascent;
			boxes.Add(box);
		}
		public override FormattingProcess FormatNextRow() {
			if (hasRows && nextBox >= boxes.Count)
				return FormattingProcess.Finish;
			int width = rowsController.Column.Bounds.Width;
			Row row = new Row();
			int x = 0, ascent = 0, descent = 0;
			while (nextBox < boxes.Count && (row.Boxes.Count == 0 || x + boxes[nextBox].Bounds.Width <= width)) {
				Box box = boxes[nextBox++];
				x += box.Bounds.Width;
				ascent = Math.Max(ascent, box.Ascent);
				descent = Math.Max(descent, box.Bounds.Height - box.Ascent);
				row.Boxes.Add(box);
			}
			rowsController.AddRow(row, ascent + descent);
			x = row.Bounds.X;
			foreach (Box box in row.Boxes) {
				box.Bounds = new Rectangle(x, row.Bounds.Y + ascent - box.Ascent, box.Bounds.Width, box.Bounds.Height);
				x += box.Bounds.Width;
			}
			hasRows = true;
			return FormattingProcess.Continue;
		}
		public override void EndParagraphFormatting() {
			boxes.Clear();
		}
	}
	#endregion
}
namespace DevExpress.XtraRichTextEdit.Internal {
	#region BackgroundFormatter
	/// <summary>
	/// Keeps the document's layout. A change reported inside an update is laid out once, when the
	/// outermost update ends, and never while the layout is being rendered.
	/// </summary>
	public class BackgroundFormatter : IDisposable {
		readonly object syncRoot = new object();
		DocumentManager documentManager;
		DocumentFormatter documentFormatter;
		DocumentChangeConsequences pendingChanges;
		int updateCount;
		public BackgroundFormatter(DocumentManager documentManager) {
			this.documentManager = documentManager;
			documentFormatter = new DocumentFormatter(documentManager);
		}
		public DocumentFormatter DocumentFormatter { get { return documentFormatter; } }
		public void BeginDocumentUpdate() {
			updateCount++;
		}
		public void EndDocumentUpdate() {
			if (--updateCount == 0)
				ApplyChanges();
		}
		public void NotifyDocumentChanged(DocumentPosition from, DocumentPosition to, DocumentChangeConsequences consequences) {
			pendingChanges |= consequences;
			if (updateCount == 0)
				ApplyChanges();
		}
		/// <summary>
		/// Lays the whole document out afresh at the current column size.
		/// </summary>
		void ApplyChanges() {
			if ((pendingChanges & DocumentChangeConsequences.RecalcAllPrimaryFormatting) == 0)
				return;
			pendingChanges = DocumentChangeConsequences.None;
			lock (syncRoot) {
				Size size = documentFormatter.ColumnsController.Size;
				documentFormatter.Dispose();
				documentFormatter = new DocumentFormatter(documentManager);
				documentFormatter.ColumnsController.Size = size;
				while (documentFormatter.FormatNextRow() != FormattingProcess.Finish) {
				}
			}
		}
		public void BeginDocumentRendering() {
			Monitor.Enter(syncRoot);
		}
		public void EndDocumentRendering() {
			Monitor.Exit(syncRoot);
		}
		public void Dispose() {
			documentFormatter.Dispose();
			documentFormatter = null;
		}
	}
	#endregion
}
