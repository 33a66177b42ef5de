using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DevExpress.XtraRichTextEdit.Tables;

namespace DevExpress.XtraRichTextEdit {
	#region DocumentManager
	/// <summary>
	/// A document: its piece table and the history of the changes made to it.
	/// </summary>
	public class DocumentManager : IDisposable {
		PieceTable pieceTable;
		History history;
		public DocumentManager() {
			Clear();
		}
		public PieceTable PieceTable { get { return pieceTable; } }
		public History History { get { return history; } }
		/// <summary>
		/// Starts an empty document: one empty paragraph and no history.
		/// </summary>
		public void Clear() {
			pieceTable = new PieceTable(this);
			history = new History();
		}
		public void Dispose() {
			pieceTable = null;
			history = null;
		}
	}
	#endregion
	#region PieceTable
	/// <summary>
	/// Text is only ever appended to GrowBuffer; the ranges point into it in document order, and
	/// each paragraph spans the ranges up to and including its mark.
	/// </summary>
	public class PieceTable {
		DocumentManager documentManager;
		StringBuilder growBuffer = new StringBuilder();
		List<Range> ranges = new List<Range>();
		List<Paragraph> paragraphs = new List<Paragraph>();
		public PieceTable(DocumentManager documentManager) {
			this.documentManager = documentManager;
			growBuffer.Append('\n');
			ranges.Add(new ParagraphRange());
			paragraphs.Add(new Paragraph());
			LastInsertedLogPosition = -1;
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public StringBuilder GrowBuffer { get { return growBuffer; } }
		public List<Range> Ranges { get { return ranges; } }
		public List<Paragraph> Paragraphs { get { return paragraphs; } }
		/// <summary>
		/// Where the last text insert ended, or -1 once anything else was inserted since.
		/// </summary>
		public int LastInsertedLogPosition { get; set; }
		public TextRange LastInsertedRange { get; set; }
		public TextRangeInsertedHistoryItem LastInsertedHistoryItem { get; set; }
	}
	#endregion
	#region Paragraph
	public class Paragraph {
		public int Index { get; set; }
		public int FirstRangeIndex { get; set; }
		/// <summary>
		/// The index of the paragraph's mark range.
		/// </summary>
		public int LastRangeIndex { get; set; }
	}
	#endregion
	#region Ranges
	/// <summary>
	/// A run of the document: Length characters of GrowBuffer from StartIndex.
	/// </summary>
	public abstract class Range {
		protected Range() {
			Length = 1;
		}
		public int StartIndex { get; set; }
		public int Length { get; set; }
		public int StyleIndex { get; set; }
	}
	public class TextRange : Range {
		public TextRange() {
			FontName = "Times New Roman";
			FontSize = 12;
		}
		public int FormattingOptionsIndex { get; set; }
		public string FontName { get; set; }
		/// <summary>
		/// In points.
		/// </summary>
		public int FontSize { get; set; }
		public bool FontBold { get; set; }
		public bool FontItalic { get; set; }
		public bool AllCaps { get; set; }
		public bool StrikeoutWordsOnly { get; set; }
		public bool UnderlineWordsOnly { get; set; }
		/// <summary>
		/// 0 is none; any other value draws the line.
		/// </summary>
		public int FontUnderlineType { get; set; }
		public int FontStrikeoutType { get; set; }
		/// <summary>
		/// Color.Empty is the automatic colour.
		/// </summary>
		public Color ForeColor { get; set; }
		public Color BackColor { get; set; }
		public Color StrikeoutColor { get; set; }
		public Color UnderlineColor { get; set; }
		public CharacterFormattingScript Script { get; set; }
		/// <summary>
		/// Superscript and subscript text is drawn at two thirds of the size.
		/// </summary>
		internal Font CreateFont(float scale) {
			FontStyle style = (FontBold ? FontStyle.Bold : 0) | (FontItalic ? FontStyle.Italic : 0) |
				(FontUnderlineType != 0 ? FontStyle.Underline : 0) | (FontStrikeoutType != 0 ? FontStyle.Strikeout : 0);
			float size = Script == CharacterFormattingScript.Normal ? FontSize : FontSize * 2f / 3f;
			return new Font(FontName, size * scale, style, GraphicsUnit.Point);
		}
	}
	public class ParagraphRange : Range {
		/// <summary>
		/// The character style of the paragraph's mark; StyleIndex is the paragraph's style.
		/// </summary>
		public int CharacterStyleIndex { get; set; }
	}
	public class InlinePictureRange : Range {
		public Image Image { get; set; }
	}
	public class InlineTableRange : Range {
		public TableCore Table { get; set; }
	}
	public enum CharacterFormattingScript {
		Normal,
		Superscript,
		Subscript
	}
	#endregion
}
namespace DevExpress.XtraRichTextEdit.Tables {
	public class TableCore {
	}
}
