/*
 * Drives the rich text document model directly. RtfImporter and the inserters append ranges to the
 * PieceTable, whose characters live in its GrowBuffer, and every insert or modifier leaves items
 * in document.History. DocumentFormatter and DocumentPrinter then lay the text out in rows and
 * columns and measure it. The last tests show the document in an XtraRichTextEdit on screen and
 * check the pixels captured from it. Screenshot, HasPixels and IsRed are internal static so the
 * editor tests can use them too.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraRichTextEdit;
using DevExpress.XtraRichTextEdit.Tables;
using DevExpress.XtraRichTextEdit.Utils;
using Xunit;

namespace Security.Tests {
	/// <summary>
	/// The document model, its history, layout and drawing, driven through the inserters and modifiers.
	/// </summary>
	public class RichTextDocumentTests {
		/// <summary>
		/// Each test starts with a fresh document; Show swaps in the control's own document
		/// instead.
		/// </summary>
		DocumentManager document = new DocumentManager();
		/// <summary>
		/// Bound to one document, so it must be recreated whenever document is replaced.
		/// </summary>
		RtfImporter importer;

		public RichTextDocumentTests() {
			importer = new RtfImporter(document);
		}
		PieceTable PieceTable { get { return document.PieceTable; } }
		/// <summary>
		/// Ranges hold only a start and a length into the shared GrowBuffer; after InsertText("ab")
		/// range 0 starts at 0 with length 2.
		/// </summary>
		string Text(int rangeIndex) {
			Range range = PieceTable.Ranges[rangeIndex];
			return PieceTable.GrowBuffer.ToString(range.StartIndex, range.Length);
		}
		/// <summary>
		/// The cast throws if the index points at a paragraph mark or another non-text range; the
		/// same range object is returned so the test can read the property just set.
		/// </summary>
		TextRange Modify(RangePropertyModifier modifier, int rangeIndex) {
			TextRange range = (TextRange)PieceTable.Ranges[rangeIndex];
			modifier.ModifyTextRange(document, range, rangeIndex);
			return range;
		}
		/// <summary>
		/// Right and Bottom are exclusive, scanning stops at the first match, and an empty area
		/// gives false.
		/// </summary>
		internal static bool HasPixels(Bitmap bitmap, Rectangle area, Func<Color, bool> match) {
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (match(bitmap.GetPixel(x, y)))
						return true;
			return false;
		}
		internal static bool IsRed(Color c) {
			// Accepts antialiased red such as (220, 40, 40) while rejecting black text and a white
			// background.
			return c.R > 200 && c.G < 80 && c.B < 80;
		}

		[Fact]
		public void EachInserterAddsItsRangeAndHistory() {
			Image image = new Bitmap(8, 8);
			TableCore table = new TableCore();
			importer.InsertText("ab");
			importer.InsertParagraph();
			importer.Insert(new InlinePictureInserter(PieceTable, image), " ");
			importer.Insert(new InlineTableInserter(PieceTable, table), " ");
			// The last ParagraphRange is the document's closing mark, which exists before anything
			// is inserted.
			Assert.Equal(new[] { typeof(TextRange), typeof(ParagraphRange), typeof(InlinePictureRange), typeof(InlineTableRange), typeof(ParagraphRange) },
				PieceTable.Ranges.Select(r => r.GetType()));
			Assert.Equal("ab", Text(0));
			Assert.Same(image, ((InlinePictureRange)PieceTable.Ranges[2]).Image);
			Assert.Same(table, ((InlineTableRange)PieceTable.Ranges[3]).Table);
			// Triples of Index, FirstRangeIndex and LastRangeIndex: paragraph 0 covers ranges 0 to
			// 1, and paragraph 1 covers the picture, the table and the closing mark, ranges 2 to
			// 4.
			Assert.Equal(new[] { 0, 0, 1, 1, 2, 4 }, PieceTable.Paragraphs.SelectMany(p => new[] { p.Index, p.FirstRangeIndex, p.LastRangeIndex }));
			Assert.Equal(new[] { typeof(TextRangeInsertedHistoryItem), typeof(CompositeHistoryItem), typeof(ParagraphRangeInsertedHistoryItem),
				typeof(ParagraphInsertedBaseHistoryItem), typeof(InlinePictureRangeInsertedHistoryItem), typeof(InlineTableRangeInsertedHistoryItem) },
				document.History.Items.Select(i => i.GetType()));
			// Merge on a paragraph inserter throws instead of extending a range.
			Assert.Throws<InvalidOperationException>(() => new ParagraphInserter(PieceTable).Merge(0));
		}
		[Fact]
		public void ConsecutiveTypingMergesIntoOneRangeAndHistoryItem() {
			// The characters go into the buffer first; TextLength then tells the inserter how many
			// of them to take.
			PieceTable.GrowBuffer.Append("ab");
			TextInserter inserter = new TextInserter(PieceTable);
			inserter.TextLength = 2;
			inserter.PerformInsert(PieceTable.Paragraphs[0], 0, 0);
			PieceTable.GrowBuffer.Append("cde");
			inserter.TextLength = 3;
			// Position 2 is where the first insert ended, so only an insert continuing there may
			// merge; 1 may not.
			Assert.True(inserter.CanMerge(2));
			Assert.False(inserter.CanMerge(1));
			inserter.Merge(2);
			// Two ranges: the grown text run and the closing paragraph mark.
			Assert.Equal(2, PieceTable.Ranges.Count);
			Assert.Equal("abcde", Text(0));
			Assert.Equal(5, ((TextRangeInsertedHistoryItem)document.History.Items.Single()).NewLength);
			// 2 plus 3 characters gives position 5.
			Assert.Equal(5, PieceTable.LastInsertedLogPosition);
			importer = new RtfImporter(document);
			importer.InsertParagraph();
			// An intervening paragraph insert from another importer ends the run of merges, so
			// position 6 cannot continue the text insert.
			Assert.False(inserter.CanMerge(6));
		}
		[Fact]
		public void EachModifierChangesTheRangeAndRecordsHistory() {
			importer.InsertText("text");
			int items = document.History.Items.Count;
			// Each modifier below, including the paragraph one, adds its own history item, which
			// is why the count grows by 8.
			Assert.True(Modify(new RangeFontBoldModifier(true), 0).FontBold);
			Assert.True(Modify(new RangeStrikeoutWordsOnlyModifier(true), 0).StrikeoutWordsOnly);
			Assert.Equal(2, Modify(new RangeFontUnderlineTypeModifier(2), 0).FontUnderlineType);
			Assert.Equal(Color.Red, Modify(new RangeForeColorModifier(Color.Red), 0).ForeColor);
			Assert.Equal(Color.Blue, Modify(new RangeUnderlineColorModifier(Color.Blue), 0).UnderlineColor);
			Assert.Equal(CharacterFormattingScript.Subscript, Modify(new RangeScriptModifier(CharacterFormattingScript.Subscript), 0).Script);
			Assert.Equal(3, Modify(new RangeCharacterStyleModifier(3), 0).StyleIndex);
			// Range 1 is the closing paragraph mark, since InsertText added no paragraph.
			ParagraphRange mark = (ParagraphRange)PieceTable.Ranges[1];
			new RangeCharacterStyleModifier(4).ModifyParagraph(document, mark, 1);
			Assert.Equal(4, mark.CharacterStyleIndex);
			// The character style modifier sets the mark's CharacterStyleIndex and leaves its
			// paragraph StyleIndex at 0.
			Assert.Equal(0, mark.StyleIndex);
			Assert.Equal(items + 8, document.History.Items.Count);
			// Bold has no paragraph form, so applying it to a mark throws.
			Assert.Throws<InvalidOperationException>(() => new RangeFontBoldModifier(true).ModifyParagraph(document, (ParagraphRange)PieceTable.Ranges[1], 1));
		}
		[Fact]
		public void TheFontModifierMakesItsSixChangesInOneTransaction() {
			importer.InsertText("text");
			int items = document.History.Items.Count;
			TextRange range = Modify(new RangeFontModifier(new Font("Arial", 10.5f, FontStyle.Italic | FontStyle.Strikeout)), 0);
			// The six property changes sit inside one composite item, so the history grows by only
			// one.
			Assert.Equal(6, ((CompositeHistoryItem)document.History.Items.Last()).Items.Count);
			Assert.Equal(items + 1, document.History.Items.Count);
			// The 10.5 point size ends up as 10; italic plus strikeout gives no bold, no underline
			// and strikeout type 1.
			Assert.Equal(new object[] { 10, false, true, 0, 1 }, new object[] { range.FontSize, range.FontBold, range.FontItalic, range.FontUnderlineType, range.FontStrikeoutType });
			Assert.Throws<ArgumentException>(() => new RangeFontModifier(null));
		}
		[Fact]
		public void LayoutWrapsIntoRowsAndStacksColumns() {
			importer.InsertText("one two three four five six seven eight nine ten");
			importer.InsertParagraph();
			importer.InsertText("eleven");
			DocumentFormatter formatter = new DocumentFormatter(document);
			formatter.ColumnsController.Size = new Size(300, 150);
			// Each call formats one more row; the loop ends when the formatter reports Finish.
			while (formatter.FormatNextRow() != FormattingProcess.Finish) {
			}
			ColumnCollection columns = formatter.ColumnsController.Columns;
			Assert.True(columns.Count > 1);
			// Columns are stacked vertically, column i starting at 150 times i, each the full 300
			// wide.
			Assert.All(columns, c => Assert.Equal(new Rectangle(0, 150 * columns.IndexOf(c), 300, 150), c.Bounds));
			Row[] rows = columns.SelectMany(c => c.Rows).ToArray();
			Assert.True(rows.Length > 3);
			// A row may exceed the width only when it holds a single box, a word too wide to
			// break.
			Assert.All(rows, r => Assert.True(r.Boxes.Sum(b => b.Bounds.Width) <= 300 || r.Boxes.Count == 1));
			Assert.Equal("eleven", rows.Last().Boxes.Single().Text);
			// Rows stay inside their column, except that a column's only row may run past the
			// bottom.
			Assert.All(columns, c => Assert.All(c.Rows, r => Assert.True(r.Bounds.Top >= c.Bounds.Top && (r.Bounds.Bottom <= c.Bounds.Bottom || c.Rows.Count == 1))));
			DocumentPrinter printer = new DocumentPrinter(document);
			printer.ColumnSize = new Size(300, 150);
			using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1))) {
				// When the limit exceeds the text, Format returns the bottom of the last row; the
				// text here is taller than 100, so the second call returns the limit itself.
				Assert.Equal(rows.Last().Bounds.Bottom, printer.Format(graphics, 1000));
				Assert.Equal(100, printer.Format(graphics, 100));
			}
		}
		/// <summary>
		/// Shows the control in a window and copies what the screen shows of it.
		/// </summary>
		internal static Bitmap Screenshot(Control control) {
			// Refresh paints at once and DoEvents handles pending messages, so the screen shows
			// the finished paint before it is copied; the control must be visible and uncovered.
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.Refresh();
			Application.DoEvents();
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
			return bitmap;
		}
		/// <summary>
		/// Shows a new XtraRichTextEdit in form; the tests insert into its document from then on.
		/// </summary>
		XtraRichTextEdit Show(Form form) {
			XtraRichTextEdit edit = new XtraRichTextEdit();
			form.Controls.Add(edit);
			form.Show();
			document = edit.DocumentManager;
			// A new importer is needed because the old one writes to the replaced document.
			importer = new RtfImporter(document);
			return edit;
		}
		[Fact]
		public void TheControlPaintsItsDocumentAndLaysItOutAfreshOnResize() {
			using (Form form = new Form()) {
				XtraRichTextEdit edit = Show(form);
				importer.InsertText("Bold red");
				importer.InsertParagraph();
				importer.InsertParagraph();
				importer.InsertText("Third paragraph");
				Modify(new RangeFontBoldModifier(true), 0);
				Modify(new RangeForeColorModifier(Color.Red), 0);
				edit.Size = new Size(300, 100);
				Bitmap bitmap = Screenshot(edit);
				// Range 0 is "Bold red", made bold and red, so red must appear in the top band and
				// nowhere below 25.
				Assert.True(HasPixels(bitmap, new Rectangle(0, 0, 150, 25), IsRed));
				// Dark pixels at 40 and below come from "Third paragraph", after the empty middle
				// paragraph.
				Assert.True(HasPixels(bitmap, new Rectangle(0, 40, 150, 25), c => c.R < 80 && c.G < 80 && c.B < 80));
				Assert.False(HasPixels(bitmap, new Rectangle(0, 25, 300, 75), IsRed));
				edit.Size = new Size(60, 100);
				// Only the repaint matters here; it makes the control lay out again at the new
				// width.
				Screenshot(edit);
				ColumnCollection columns = edit.Formatter.DocumentFormatter.ColumnsController.Columns;
				Assert.Single(columns);
				using (Graphics graphics = edit.CreateGraphics())
					Assert.Equal(Units.PixelsToDocuments(60, graphics.DpiX), columns[0].Bounds.Width);
				// At 60 pixels the text wraps into more rows but stays in one column.
				Assert.True(columns[0].Rows.Count > 3);
			}
		}
		[Fact]
		public void TheStrikeoutCrossesTheLettersOnTheBaselineTheyAreDrawnOn() {
			using (Form form = new Form()) {
				XtraRichTextEdit edit = Show(form);
				importer.InsertText("cancelled");
				Modify(new RangeFontModifier(new Font("Times New Roman", 36, FontStyle.Strikeout)), 0);
				Modify(new RangeStrikeoutColorModifier(Color.Red), 0);
				edit.Size = new Size(300, 100);
				Bitmap bitmap = Screenshot(edit);
				// For a colour test, lists every y at which the left 150 pixels contain a matching
				// pixel.
				Func<Func<Color, bool>, int[]> rows = match => Enumerable.Range(0, bitmap.Height).Where(y => HasPixels(bitmap, new Rectangle(0, y, 150, 1), match)).ToArray();
				int[] letters = rows(c => c.R < 80 && c.G < 80 && c.B < 80), line = rows(IsRed);
				Assert.NotEmpty(line);
				// Every red row must lie strictly between the top and bottom rows of the letters.
				Assert.All(line, y => Assert.InRange(y, letters.Min() + 1, letters.Max() - 1));
			}
		}
	}
}
