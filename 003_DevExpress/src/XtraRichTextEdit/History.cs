/*
 * Records edits to the document as items whose Redo applies them to a DocumentManager's piece
 * table. History keeps the items in order, and nested transactions collapse into one composite
 * item, so the edits between the outermost BeginTransaction and EndTransaction replay together.
 * The insert items put a new range into PieceTable.Ranges and shift the paragraphs' range indexes
 * to match. ParagraphInsertedBaseHistoryItem then splits the paragraph list around a mark range
 * that is already in place. The other items each change one property of one existing range, found
 * by its index in Ranges, so that index must still name the same range when Redo runs.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraRichTextEdit.Tables;

namespace DevExpress.XtraRichTextEdit {
	#region History
	/// <summary>
	/// The document's changes in order. Items added inside a transaction are kept as one item.
	/// </summary>
	public class History {
		List<HistoryItem> items = new List<HistoryItem>();
		CompositeHistoryItem transaction;
		int transactionLevel;
		public List<HistoryItem> Items { get { return items; } }
		/// <summary>
		/// Inside a transaction the item goes to the open composite, so it reaches Items only when
		/// the outermost EndTransaction runs.
		/// </summary>
		public void Add(HistoryItem item) {
			if (transaction != null)
				transaction.Items.Add(item);
			else
				items.Add(item);
		}
		/// <summary>
		/// Only the outermost call opens a composite; nested calls just raise the level, so their
		/// items join that same composite.
		/// </summary>
		public void BeginTransaction() {
			if (transactionLevel++ == 0)
				transaction = new CompositeHistoryItem();
		}
		/// <summary>
		/// Must be paired with an earlier BeginTransaction, since the outermost end reads the open
		/// composite. Example: Begin, Begin, Add a, End, Add b, End leaves one composite [a, b] in
		/// Items.
		/// </summary>
		public void EndTransaction() {
			if (--transactionLevel > 0)
				return;
			CompositeHistoryItem item = transaction;
			transaction = null;
			// A transaction that added nothing leaves no empty item behind.
			if (item.Items.Count > 0)
				items.Add(item);
		}
	}
	public abstract class HistoryItem {
		public abstract void Redo(DocumentManager documentManager);
	}
	public class CompositeHistoryItem : HistoryItem {
		List<HistoryItem> items = new List<HistoryItem>();
		public List<HistoryItem> Items { get { return items; } }
		public override void Redo(DocumentManager documentManager) {
			// Replays the children in the order they were added, so each later child sees the
			// ranges and indexes the earlier ones produced.
			foreach (HistoryItem item in items)
				item.Redo(documentManager);
		}
	}
	#endregion
	#region Inserted items
	/// <summary>
	/// Puts a new range at PieceTableIndex inside paragraph ParagraphIndex; the later paragraphs'
	/// ranges move on by one, and merging with the last text insert ends.
	/// </summary>
	public abstract class RangeInsertedHistoryItem : HistoryItem {
		public int PieceTableIndex { get; set; }
		public int StartIndex { get; set; }
		public int ParagraphIndex { get; set; }
		protected abstract Range CreateRange();
		/// <summary>
		/// Writes no text: the characters must already be in GrowBuffer at StartIndex, and Length
		/// comes from CreateRange, which is 1 unless the subclass sets it. PieceTableIndex must lie
		/// inside the paragraph and be at most its mark's index, so the mark is pushed on and stays
		/// the paragraph's last range.
		/// </summary>
		public override void Redo(DocumentManager documentManager) {
			PieceTable pieceTable = documentManager.PieceTable;
			Range range = CreateRange();
			range.StartIndex = StartIndex;
			pieceTable.Ranges.Insert(PieceTableIndex, range);
			// The paragraph grows by one at its end, and each later paragraph shifts whole.
			// Example: paragraphs over ranges 0..2 and 3..5, with an insert at 1 in paragraph 0,
			// become 0..3 and 4..6.
			pieceTable.Paragraphs[ParagraphIndex].LastRangeIndex++;
			for (int i = ParagraphIndex + 1; i < pieceTable.Paragraphs.Count; i++) {
				pieceTable.Paragraphs[i].FirstRangeIndex++;
				pieceTable.Paragraphs[i].LastRangeIndex++;
			}
			// Any range insert, a text insert included, ends merging with the previous text
			// insert; the text subclass then records itself as the new merge point.
			pieceTable.LastInsertedLogPosition = -1;
		}
	}
	public class TextRangeInsertedHistoryItem : RangeInsertedHistoryItem {
		public int NewLength { get; set; }
		protected override Range CreateRange() {
			TextRange range = new TextRange();
			range.Length = NewLength;
			return range;
		}
		/// <summary>
		/// The inserted range and this item are where a following typed text merges.
		/// </summary>
		public override void Redo(DocumentManager documentManager) {
			// The base must run first, because it puts the range at PieceTableIndex that the next
			// lines read back. The cast holds because CreateRange made a TextRange.
			base.Redo(documentManager);
			PieceTable pieceTable = documentManager.PieceTable;
			pieceTable.LastInsertedRange = (TextRange)pieceTable.Ranges[PieceTableIndex];
			pieceTable.LastInsertedHistoryItem = this;
		}
	}
	public class ParagraphRangeInsertedHistoryItem : RangeInsertedHistoryItem {
		protected override Range CreateRange() {
			return new ParagraphRange();
		}
	}
	public class InlinePictureRangeInsertedHistoryItem : RangeInsertedHistoryItem {
		public Image Image { get; set; }
		protected override Range CreateRange() {
			InlinePictureRange range = new InlinePictureRange();
			range.Image = Image;
			return range;
		}
	}
	public class InlineTableRangeInsertedHistoryItem : RangeInsertedHistoryItem {
		public TableCore Table { get; set; }
		protected override Range CreateRange() {
			InlineTableRange range = new InlineTableRange();
			range.Table = Table;
			return range;
		}
	}
	/// <summary>
	/// Splits paragraph ParagraphIndex after its new mark at ParagraphMarkRangeIndex: the new
	/// paragraph ends there and the rest stays in the paragraph, now one further on.
	/// </summary>
	public class ParagraphInsertedBaseHistoryItem : HistoryItem {
		public int ParagraphIndex { get; set; }
		public int LogPosition { get; set; }
		public int ParagraphMarkRangeIndex { get; set; }
		/// <summary>
		/// Inserts no mark range: the range at ParagraphMarkRangeIndex must already be in Ranges.
		/// The old paragraph keeps its LastRangeIndex.
		/// </summary>
		public override void Redo(DocumentManager documentManager) {
			List<Paragraph> paragraphs = documentManager.PieceTable.Paragraphs;
			Paragraph paragraph = new Paragraph();
			paragraph.FirstRangeIndex = paragraphs[ParagraphIndex].FirstRangeIndex;
			// Example: paragraph 2 over ranges 5..9, with a new mark at 7, becomes paragraph 2
			// over 5..7 and paragraph 3 over 8..9.
			paragraph.LastRangeIndex = ParagraphMarkRangeIndex;
			paragraphs[ParagraphIndex].FirstRangeIndex = ParagraphMarkRangeIndex + 1;
			paragraphs.Insert(ParagraphIndex, paragraph);
			// The insert moves every later paragraph on by one, so Index is rewritten from
			// ParagraphIndex to the end.
			for (int i = ParagraphIndex; i < paragraphs.Count; i++)
				paragraphs[i].Index = i;
		}
	}
	#endregion
	#region Style items
	/// <summary>
	/// Changes the character style of the paragraph mark at PieceTableIndex.
	/// </summary>
	public class ParagraphRangeChangeCharacterStyleHistoryItem : HistoryItem {
		public int PieceTableIndex { get; set; }
		public int NewStyleIndex { get; set; }
		public int OldStyleIndex { get; set; }
		/// <summary>
		/// The range at PieceTableIndex must be a paragraph mark; any other kind of range makes the
		/// cast throw InvalidCastException.
		/// </summary>
		public override void Redo(DocumentManager documentManager) {
			((ParagraphRange)documentManager.PieceTable.Ranges[PieceTableIndex]).CharacterStyleIndex = NewStyleIndex;
		}
	}
	/// <summary>
	/// Changes one property of the text range at PieceTableIndex.
	/// </summary>
	public abstract class TextRangeBaseHistoryItem : HistoryItem {
		public int PieceTableIndex { get; set; }
		public override void Redo(DocumentManager documentManager) {
			// The range at PieceTableIndex must be a TextRange, or the cast throws
			// InvalidCastException; Apply sees only that one range.
			Apply((TextRange)documentManager.PieceTable.Ranges[PieceTableIndex]);
		}
		protected abstract void Apply(TextRange range);
	}
	public class TextRangeChangeCharacterStyleHistoryItem : TextRangeBaseHistoryItem {
		public int NewStyleIndex { get; set; }
		public int OldFormattingOptionsIndex { get; set; }
		public int OldStyleIndex { get; set; }
		/// <summary>
		/// Only StyleIndex changes; FormattingOptionsIndex keeps its current value.
		/// </summary>
		protected override void Apply(TextRange range) {
			range.StyleIndex = NewStyleIndex;
		}
	}
	#endregion
	#region Character property items
	public abstract class TextRangeChangeBooleanPropertyHistoryItem : TextRangeBaseHistoryItem {
		public bool NewValue { get; set; }
	}
	public class TextRangeChangeFontBoldHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.FontBold = NewValue; }
	}
	public class TextRangeChangeFontItalicHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.FontItalic = NewValue; }
	}
	public class TextRangeChangeAllCapsHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.AllCaps = NewValue; }
	}
	public class TextRangeChangeStrikeoutWordsOnlyHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.StrikeoutWordsOnly = NewValue; }
	}
	public class TextRangeChangeUnderlineWordsOnlyHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.UnderlineWordsOnly = NewValue; }
	}
	public abstract class TextRangeChangeIntegerPropertyHistoryItem : TextRangeBaseHistoryItem {
		public int NewValue { get; set; }
	}
	public class TextRangeChangeFontUnderlineTypeHistoryItem : TextRangeChangeIntegerPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.FontUnderlineType = NewValue; }
	}
	public class TextRangeChangeFontStrikeoutTypeHistoryItem : TextRangeChangeIntegerPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.FontStrikeoutType = NewValue; }
	}
	public class TextRangeChangeFontSizeHistoryItem : TextRangeChangeIntegerPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.FontSize = NewValue; }
	}
	public class TextRangeChangeFontNameHistoryItem : TextRangeBaseHistoryItem {
		public string NewValue { get; set; }
		protected override void Apply(TextRange range) { range.FontName = NewValue; }
	}
	public abstract class TextRangeChangeColorPropertyHistoryItem : TextRangeBaseHistoryItem {
		public Color NewValue { get; set; }
	}
	/// <summary>
	/// When the new value is Color.Empty, DrawText fills nothing behind the text.
	/// </summary>
	public class TextRangeChangeBackColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.BackColor = NewValue; }
	}
	public class TextRangeChangeForeColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.ForeColor = NewValue; }
	}
	public class TextRangeChangeStrikeoutColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.StrikeoutColor = NewValue; }
	}
	public class TextRangeChangeUnderlineColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		protected override void Apply(TextRange range) { range.UnderlineColor = NewValue; }
	}
	/// <summary>
	/// Besides the font size, Script moves the box in layout: AddWords raises a superscript's
	/// ascent by a third of the font height, or lowers a subscript's by the same amount.
	/// </summary>
	public class TextRangeChangeScriptHistoryItem : TextRangeBaseHistoryItem {
		public CharacterFormattingScript Script { get; set; }
		protected override void Apply(TextRange range) { range.Script = Script; }
	}
	#endregion
}
