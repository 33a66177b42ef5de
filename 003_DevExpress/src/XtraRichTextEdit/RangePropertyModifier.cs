/*
 * Applies one character formatting change to a text range through the undo history. Each modifier
 * builds a history item that holds the range index and the new value, adds it to the document
 * history and applies it with Redo. The Boolean, integer and color families share that sequence
 * and differ only in the history item their subclass creates. ModifyParagraph throws unless
 * overridden, and only the character style modifier overrides it. The font modifier records name,
 * size, bold, italic, underline and strikeout as six items inside one history transaction.
 */
using DevExpress.XtraRichTextEdit.Utils;
using System.Drawing;

namespace DevExpress.XtraRichTextEdit {
	#region RangePropertyModifier
	public abstract class RangePropertyModifier {
		public abstract void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex);
		/// <summary>
		/// Only the character style modifier supports paragraph marks; any other modifier throws
		/// here.
		/// </summary>
		public virtual void ModifyParagraph(DocumentManager documentManager, ParagraphRange paragraph, int rangeIndex) {
			Exceptions.ThrowInternalException();
		}
	}
	#endregion
	#region CharacterStyleModifier
	public class RangeCharacterStyleModifier : RangePropertyModifier {
		#region Fields
		int styleIndex;
		#endregion
		public RangeCharacterStyleModifier(int styleIndex) {
			this.styleIndex = styleIndex;
		}
		#region Properties
		public int StyleIndex { get { return styleIndex; } }
		#endregion
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeCharacterStyleHistoryItem item = new TextRangeChangeCharacterStyleHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewStyleIndex = styleIndex;
			// The old style and the old formatting options index are both kept, so undo can
			// restore the range exactly.
			item.OldFormattingOptionsIndex = range.FormattingOptionsIndex;
			item.OldStyleIndex = range.StyleIndex;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
		/// <summary>
		/// Applies the same character style to the paragraph's mark, keeping its previous one for
		/// undo; the paragraph's own style stays.
		/// </summary>
		public override void ModifyParagraph(DocumentManager documentManager, ParagraphRange paragraph, int rangeIndex) {
			ParagraphRangeChangeCharacterStyleHistoryItem item = new ParagraphRangeChangeCharacterStyleHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewStyleIndex = styleIndex;
			item.OldStyleIndex = paragraph.CharacterStyleIndex;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region ModifyBooleanPropertyModifier
	public abstract class RangeBooleanPropertyModifier : RangePropertyModifier {
		#region Fields
		bool val;
		#endregion
		protected RangeBooleanPropertyModifier(bool val) {
			this.val = val;
		}
		#region Properties
		public bool Value { get { return val; } }
		#endregion
		/// <summary>
		/// Each subclass returns a new item for its own property, and the base class fills in the
		/// range index and value.
		/// </summary>
		protected abstract TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem();
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeBooleanPropertyHistoryItem item = CreateHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region ModifyIntegerPropertyModifier
	public abstract class RangeIntegerPropertyModifier : RangePropertyModifier {
		#region Fields
		int val;
		#endregion
		protected RangeIntegerPropertyModifier(int val) {
			this.val = val;
		}
		#region Properties
		public int Value { get { return val; } }
		#endregion
		protected abstract TextRangeChangeIntegerPropertyHistoryItem CreateHistoryItem();
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeIntegerPropertyHistoryItem item = CreateHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region ModifyColorPropertyModifier
	public abstract class RangeColorPropertyModifier : RangePropertyModifier {
		#region Fields
		Color val;
		#endregion
		protected RangeColorPropertyModifier(Color val) {
			this.val = val;
		}
		#region Properties
		public Color Value { get { return val; } }
		#endregion
		protected abstract TextRangeChangeColorPropertyHistoryItem CreateHistoryItem();
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeColorPropertyHistoryItem item = CreateHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region RangeFontNamePropertyModifier
	public class RangeFontNamePropertyModifier : RangePropertyModifier {
		#region Fields
		string val;
		#endregion
		protected RangeFontNamePropertyModifier(string val) {
			this.val = val;
		}
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeFontNameHistoryItem item = new TextRangeChangeFontNameHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = val;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region RangeFontSizePropertyModifier
	public class RangeFontSizePropertyModifier : RangePropertyModifier {
		#region Fields
		int val;
		#endregion
		protected RangeFontSizePropertyModifier(int val) {
			this.val = val;
		}
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeFontSizeHistoryItem item = new TextRangeChangeFontSizeHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = val;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region FontBoldModifier
	public class RangeFontBoldModifier : RangeBooleanPropertyModifier {
		public RangeFontBoldModifier(bool bold) : base(bold) {
		}
		protected override TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeFontBoldHistoryItem();
		}
	}
	#endregion
	#region FontItalicModifier
	public class RangeFontItalicModifier : RangeBooleanPropertyModifier {
		public RangeFontItalicModifier(bool italic) : base(italic) {
		}
		protected override TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeFontItalicHistoryItem();
		}
	}
	#endregion
	#region AllCapsModifier
	public class RangeAllCapsModifier : RangeBooleanPropertyModifier {
		public RangeAllCapsModifier(bool allCaps)
			: base(allCaps) {
		}
		protected override TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeAllCapsHistoryItem();
		}
	}
	#endregion
	#region StrikeoutWordsOnlyModifier
	public class RangeStrikeoutWordsOnlyModifier : RangeBooleanPropertyModifier {
		public RangeStrikeoutWordsOnlyModifier(bool strikeoutWordsOnly)
			: base(strikeoutWordsOnly) {
		}
		protected override TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeStrikeoutWordsOnlyHistoryItem();
		}
	}
	#endregion
	#region UnderlineWordsOnlyModifier
	public class RangeUnderlineWordsOnlyModifier : RangeBooleanPropertyModifier {
		public RangeUnderlineWordsOnlyModifier(bool underlineWordsOnly)
			: base(underlineWordsOnly) {
		}
		protected override TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeUnderlineWordsOnlyHistoryItem();
		}
	}
	#endregion
	#region FontUnderlineTypeModifier
	public class RangeFontUnderlineTypeModifier : RangeIntegerPropertyModifier {
		public RangeFontUnderlineTypeModifier(int underlineType)
			: base(underlineType) {
		}
		protected override TextRangeChangeIntegerPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeFontUnderlineTypeHistoryItem();
		}
	}
	#endregion
	#region FontStrikeoutTypeModifier
	public class RangeFontStrikeoutTypeModifier : RangeIntegerPropertyModifier {
		public RangeFontStrikeoutTypeModifier(int strikeoutType)
			: base(strikeoutType) {
		}
		protected override TextRangeChangeIntegerPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeFontStrikeoutTypeHistoryItem();
		}
	}
	#endregion
	#region RangeBackColorModifier
	public class RangeBackColorModifier : RangeColorPropertyModifier {
		public RangeBackColorModifier(Color backColor)
			: base(backColor) {
		}
		protected override TextRangeChangeColorPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeBackColorHistoryItem();
		}
	}
	#endregion
	#region ForeColorModifier
	public class RangeForeColorModifier : RangeColorPropertyModifier {
		public RangeForeColorModifier(Color foreColor)
			: base(foreColor) {
		}
		protected override TextRangeChangeColorPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeForeColorHistoryItem();
		}
	}
	#endregion
	#region StrikeoutColorModifier
	public class RangeStrikeoutColorModifier : RangeColorPropertyModifier {
		public RangeStrikeoutColorModifier(Color StrikeoutColor)
			: base(StrikeoutColor) {
		}
		protected override TextRangeChangeColorPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeStrikeoutColorHistoryItem();
		}
	}
	#endregion
	#region UnderlineColorModifier
	public class RangeUnderlineColorModifier : RangeColorPropertyModifier {
		public RangeUnderlineColorModifier(Color UnderlineColor)
			: base(UnderlineColor) {
		}
		protected override TextRangeChangeColorPropertyHistoryItem CreateHistoryItem() {
			return new TextRangeChangeUnderlineColorHistoryItem();
		}
	}
	#endregion
	#region ScriptModifier
	public class RangeScriptModifier : RangePropertyModifier {
		#region Fields
		/// <summary>
		/// Holds the script setting that the history item applies to the range.
		/// </summary>
		CharacterFormattingScript val;
		#endregion
		public RangeScriptModifier(CharacterFormattingScript val) {
			this.val = val;
		}
		#region Properties
		public CharacterFormattingScript Script { get { return val; } }
		#endregion
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeScriptHistoryItem item = new TextRangeChangeScriptHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.Script = Script;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region FontModifier
	public class RangeFontModifier : RangePropertyModifier {
		#region Fields
		Font font;
		/// <summary>
		/// ModifyTextRange stores the manager and range index here for AddHistoryItem, so the six
		/// items of one call all go to the same range.
		/// </summary>
		DocumentManager documentManager;
		int rangeIndex;
		#endregion
		public RangeFontModifier(Font font) {
			// A null font is rejected at construction, so the Create methods can read it without
			// checks.
			if (font == null)
				Exceptions.ThrowArgumentException("font", font);
			this.font = font;
		}
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			this.documentManager = documentManager;
			this.rangeIndex = rangeIndex;
			// The transaction groups the six property items; EndTransaction runs in finally even
			// if an item throws.
			documentManager.History.BeginTransaction();
			try {
				AddHistoryItem(CreateFontNameHistoryItem());
				AddHistoryItem(CreateFontSizeHistoryItem());
				AddHistoryItem(CreateFontBoldHistoryItem());
				AddHistoryItem(CreateFontItalicHistoryItem());
				AddHistoryItem(CreateFontUnderlineHistoryItem());
				AddHistoryItem(CreateFontStrikeoutHistoryItem());
			}
			finally {
				documentManager.History.EndTransaction();
			}
		}
		void AddHistoryItem(TextRangeBaseHistoryItem item) {
			item.PieceTableIndex = rangeIndex;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
		TextRangeBaseHistoryItem CreateFontNameHistoryItem() {
			TextRangeChangeFontNameHistoryItem item = new TextRangeChangeFontNameHistoryItem();
			item.NewValue = font.Name;
			return item;
		}
		TextRangeBaseHistoryItem CreateFontSizeHistoryItem() {
			TextRangeChangeFontSizeHistoryItem item = new TextRangeChangeFontSizeHistoryItem();
			// The cast truncates the point size, so a 10.5-point font is recorded as size 10.
			item.NewValue = (int)font.SizeInPoints;
			return item;
		}
		TextRangeBaseHistoryItem CreateFontBoldHistoryItem() {
			TextRangeChangeFontBoldHistoryItem item = new TextRangeChangeFontBoldHistoryItem();
			item.NewValue = font.Bold;
			return item;
		}
		TextRangeBaseHistoryItem CreateFontItalicHistoryItem() {
			TextRangeChangeFontItalicHistoryItem item = new TextRangeChangeFontItalicHistoryItem();
			item.NewValue = font.Italic;
			return item;
		}
		TextRangeBaseHistoryItem CreateFontUnderlineHistoryItem() {
			TextRangeChangeFontUnderlineTypeHistoryItem item = new TextRangeChangeFontUnderlineTypeHistoryItem();
			// Underline becomes type 1 when set and 0 otherwise, the same integer scale the
			// underline type modifier uses.
			item.NewValue = font.Underline ? 1 : 0;
			return item;
		}
		TextRangeBaseHistoryItem CreateFontStrikeoutHistoryItem() {
			TextRangeChangeFontStrikeoutTypeHistoryItem item = new TextRangeChangeFontStrikeoutTypeHistoryItem();
			// Strikeout is mapped the same way, to type 1 or 0.
			item.NewValue = font.Strikeout ? 1 : 0;
			return item;
		}
	}
	#endregion
}
