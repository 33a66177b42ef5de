/*
 * Inserts content into a piece table, each kind as a history item that is added to the document
 * history and then applied with Redo, so every insertion can be undone. Each inserter expects the
 * inserted characters to be at the end of the grow buffer already and takes its start index from
 * the buffer length minus TextLength. Text insertions at the position right after the previous one
 * merge into the last range instead of creating another. A paragraph mark, an inline picture and
 * an inline table each take one character and never merge.
 */
using System;
using System.Drawing;
using DevExpress.XtraRichTextEdit.Utils;
using DevExpress.XtraRichTextEdit.Tables;

namespace DevExpress.XtraRichTextEdit {
	#region ObjectInserter (abstract class)
	public abstract class ObjectInserter {
		#region Fields
		PieceTable pieceTable;
		DocumentManager documentManager;
		/// <summary>
		/// Number of characters the insertion places at the end of the grow buffer.
		/// </summary>
		int textLength;
		#endregion
		protected ObjectInserter(PieceTable pieceTable) {
			this.pieceTable = pieceTable;
			documentManager = pieceTable.DocumentManager;
		}
		#region Properties
		public int TextLength { get { return textLength; } set { textLength = value; } }
		protected DocumentManager DocumentManager { get { return documentManager; } }
		protected PieceTable PieceTable { get { return pieceTable; } }
		#endregion
		public abstract bool CanMerge(int logPosition);
		public abstract void Merge(int logPosition);
		public abstract void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition);
	}
	#endregion
	#region TextInserter
	public class TextInserter : ObjectInserter {
		public TextInserter(PieceTable pieceTable)
			: base(pieceTable) {
		}
		public override bool CanMerge(int logPosition) {
			// Merging is possible only when typing continues exactly where the last insertion
			// ended.
			return logPosition == PieceTable.LastInsertedLogPosition;
		}
		public override void Merge(int logPosition) {
			// The range and its history item grow together, so a later undo removes the merged
			// characters as well.
			PieceTable.LastInsertedRange.Length += TextLength;
			PieceTable.LastInsertedHistoryItem.NewLength += TextLength;
			// Inserting 3 characters at position 10 and then 2 more at 13 leaves the next merge
			// position at 15.
			PieceTable.LastInsertedLogPosition = logPosition + TextLength;
		}
		public override void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition) {
			// With a grow buffer 120 long and 5 new characters, the range starts at index 115.
			int startIndex = PieceTable.GrowBuffer.Length - TextLength;
			InsertTextRange(paragraph, rangeIndex, startIndex, TextLength);
			PieceTable.LastInsertedLogPosition = logPosition + TextLength;
		}
		void InsertTextRange(Paragraph paragraph, int where, int startIndex, int length) {
			TextRangeInsertedHistoryItem item = new TextRangeInsertedHistoryItem();
			item.PieceTableIndex = where;
			item.StartIndex = startIndex;
			item.NewLength = length;
			item.ParagraphIndex = paragraph.Index;
			DocumentManager.History.Add(item);
			// Redo applies the change straight after it is recorded, so the document and the
			// history stay in step.
			item.Redo(this.DocumentManager);
		}
	}
	#endregion
	#region ParagraphInserter
	public class ParagraphInserter : ObjectInserter {
		public ParagraphInserter(PieceTable pieceTable)
			: base(pieceTable) {
			// A paragraph mark takes exactly one character.
			TextLength = 1;
		}
		public override bool CanMerge(int logPosition) {
			return false;
		}
		public override void Merge(int logPosition) {
			// Throws, because CanMerge always returns false for a paragraph mark.
			Exceptions.ThrowInternalException();
		}
		public override void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition) {
			int startIndex = PieceTable.GrowBuffer.Length - 1;
			// The mark's range is inserted before the paragraph table entry that refers to it by
			// its range index.
			InsertParagraphRange(paragraph, rangeIndex, startIndex);
			InsertParagraphIntoParagraphTable(paragraph, rangeIndex, logPosition);
		}
		void InsertParagraphRange(Paragraph paragraph, int where, int startIndex) {
			ParagraphRangeInsertedHistoryItem item = new ParagraphRangeInsertedHistoryItem();
			item.PieceTableIndex = where;
			item.StartIndex = startIndex;
			item.ParagraphIndex = paragraph.Index;
			DocumentManager.History.Add(item);
			item.Redo(this.DocumentManager);
		}
		void InsertParagraphIntoParagraphTable(Paragraph paragraph, int paragraphMarkRangeIndex, int logPosition) {
			ParagraphInsertedBaseHistoryItem item = new ParagraphInsertedBaseHistoryItem();
			item.ParagraphIndex = paragraph.Index;
			item.LogPosition = logPosition;
			item.ParagraphMarkRangeIndex = paragraphMarkRangeIndex;
			DocumentManager.History.Add(item);
			item.Redo(this.DocumentManager);
		}
	}
	#endregion
	#region InlinePictureInserter
	public class InlinePictureInserter : ObjectInserter {
		#region Fields
		Image image;
		#endregion
		public InlinePictureInserter(PieceTable pieceTable, Image image)
			: base(pieceTable) {
			TextLength = 1;
			// The image travels with the history item, so redo can insert it again.
			this.image = image;
		}
		public override bool CanMerge(int logPosition) {
			return false;
		}
		public override void Merge(int logPosition) {
			Exceptions.ThrowInternalException();
		}
		public override void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition) {
			int startIndex = PieceTable.GrowBuffer.Length - 1;
			InsertInlinePictureRange(paragraph, rangeIndex, startIndex);
		}
		void InsertInlinePictureRange(Paragraph paragraph, int where, int startIndex) {
			InlinePictureRangeInsertedHistoryItem item = new InlinePictureRangeInsertedHistoryItem();
			item.PieceTableIndex = where;
			item.StartIndex = startIndex;
			item.ParagraphIndex = paragraph.Index;
			item.Image = image;
			DocumentManager.History.Add(item);
			item.Redo(this.DocumentManager);
		}
	}
	#endregion
	#region InlineTableInserter
	public class InlineTableInserter : ObjectInserter {
		TableCore table;
		public InlineTableInserter(PieceTable pieceTable, TableCore table)
			: base(pieceTable) {
			TextLength = 1;
			// The table travels with the history item in the same way as a picture's image.
			this.table = table;
		}
		public override bool CanMerge(int logPosition) {
			return false;
		}
		public override void Merge(int logPosition) {
			Exceptions.ThrowInternalException();
		}
		public override void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition) {
			int startIndex = PieceTable.GrowBuffer.Length - 1;
			InsertInlineTableRange(paragraph, rangeIndex, startIndex);
		}
		void InsertInlineTableRange(Paragraph paragraph, int where, int startIndex) {
			InlineTableRangeInsertedHistoryItem item = new InlineTableRangeInsertedHistoryItem();
			item.PieceTableIndex = where;
			item.StartIndex = startIndex;
			item.ParagraphIndex = paragraph.Index;
			item.Table = table;
			DocumentManager.History.Add(item);
			item.Redo(this.DocumentManager);
		}
	}
	#endregion
}
