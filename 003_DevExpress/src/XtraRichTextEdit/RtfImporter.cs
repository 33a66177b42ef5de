using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using DevExpress.XtraRichTextEdit.RtfExport.Native;

namespace DevExpress.XtraRichTextEdit {
	#region RtfImporter
	/// <summary>
	/// Appends RTF to the end of a document through the document's inserters and modifiers, so the
	/// history records the import. Groups it doesn't know as destinations are read as text; the
	/// ones listed in SkippedDestinations, and "\*" groups it doesn't know, are skipped.
	/// </summary>
	public class RtfImporter {
		#region Nested types
		/// <summary>
		/// Where the characters of the current group go.
		/// </summary>
		enum Destination {
			Text,
			Skip,
			FontTable,
			ColorTable,
			Picture
		}
		/// <summary>
		/// A struct, so a push on '{' copies the formatting and a pop on '}' restores it exactly.
		/// Equals compares every field, Destination included.
		/// </summary>
		struct RtfState {
			public Destination Destination;
			public int FontIndex, FontSize, Underline, Strikeout, UnicodeSkip;
			public bool Bold, Italic, AllCaps, UnderlineWordsOnly, PictureKnown;
			public Color ForeColor, BackColor, UnderlineColor;
			public CharacterFormattingScript Script;
		}
		class FontNameModifier : RangeFontNamePropertyModifier {
			public FontNameModifier(string name) : base(name) { }
		}
		class FontSizeModifier : RangeFontSizePropertyModifier {
			public FontSizeModifier(int size) : base(size) { }
		}
		#endregion
		/// <summary>
		/// The order is the underline type: a word's position plus one is stored and 0 means none,
		/// so reordering changes the types.
		/// </summary>
		static readonly string[] UnderlineWords = { RtfExportSR.FontUnderline, RtfExportSR.FontUnderlineDotted, RtfExportSR.FontUnderlineDashed,
			RtfExportSR.FontUnderlineDashDotted, RtfExportSR.FontUnderlineDashDotDotted, RtfExportSR.FontUnderlineDouble, RtfExportSR.FontUnderlineHeavyWave,
			RtfExportSR.FontUnderlineLongDashed, RtfExportSR.FontUnderlineThickSingle, RtfExportSR.FontUnderlineThickDotted, RtfExportSR.FontUnderlineThickDashed,
			RtfExportSR.FontUnderlineThickDashDotted, RtfExportSR.FontUnderlineThickDashDotDotted, RtfExportSR.FontUnderlineThickLongDashed,
			RtfExportSR.FontUnderlineDoubleWave, RtfExportSR.FontUnderlineWave };
		/// <summary>
		/// A skipped group loses its text and control words, nested groups included, since they
		/// inherit Skip.
		/// </summary>
		static readonly string[] SkippedDestinations = { "\\info", "\\stylesheet", "\\header", "\\footer", "\\footnote", RtfExportSR.NonShapePicture };
		/// <summary>
		/// Every \'hh escape is read in code page 1252; \ansicpg and font charsets are not looked
		/// at.
		/// </summary>
		static readonly Encoding AnsiEncoding = Encoding.GetEncoding(1252);
		#region Fields
		DocumentManager documentManager;
		int logPosition;
		Stack<RtfState> states = new Stack<RtfState>();
		RtfState state;
		RtfState insertedState;
		int defaultFontIndex;
		/// <summary>
		/// Set by \* and used up by the very next control word.
		/// </summary>
		bool ignorable;
		int skipCount;
		StringBuilder text = new StringBuilder();
		Dictionary<int, string> fonts = new Dictionary<int, string>();
		List<Color> colors = new List<Color>();
		/// <summary>
		/// The colour table entry being built; \red, \green and \blue fill it until ';'.
		/// </summary>
		Color color = Color.Empty;
		#endregion
		public RtfImporter(DocumentManager documentManager) {
			this.documentManager = documentManager;
			// With ranges of 5 and 1 characters, the last being the mark, importing starts at 5.
			foreach (Range range in documentManager.PieceTable.Ranges)
				logPosition += range.Length;
			// New content goes in front of the last paragraph's mark.
			logPosition--;
			// Set before the reset below, which carries UnicodeSkip over.
			state.UnicodeSkip = 1;
			ResetCharacterFormatting();
		}
		#region Inserting
		/// <summary>
		/// Appends text to the last paragraph; a run in other formatting than the last one gets a
		/// range of its own.
		/// </summary>
		public void InsertText(string value) {
			if (value.Length == 0)
				return;
			PieceTable pieceTable = documentManager.PieceTable;
			// Text in other formatting must not merge into the previous range.
			if (!state.Equals(insertedState))
				pieceTable.LastInsertedLogPosition = -1;
			insertedState = state;
			if (!Insert(new TextInserter(pieceTable), value))
				ApplyFormatting(pieceTable.Paragraphs[pieceTable.Paragraphs.Count - 1].LastRangeIndex - 1);
		}
		public void InsertParagraph() {
			Insert(new ParagraphInserter(documentManager.PieceTable), "\n");
		}
		/// <summary>
		/// Appends value through the inserter as ObjectInserter says: the text goes to the grow
		/// buffer first, then the inserter merges it or inserts it before the last paragraph's mark.
		/// True when it merged.
		/// </summary>
		public bool Insert(ObjectInserter inserter, string value) {
			PieceTable pieceTable = documentManager.PieceTable;
			pieceTable.GrowBuffer.Append(value);
			inserter.TextLength = value.Length;
			int position = logPosition;
			// Advanced before the insert, so position is where value starts: at 5, "abc" moves the
			// next start to 8.
			logPosition += value.Length;
			if (inserter.CanMerge(position)) {
				inserter.Merge(position);
				return true;
			}
			Paragraph paragraph = pieceTable.Paragraphs[pieceTable.Paragraphs.Count - 1];
			inserter.PerformInsert(paragraph, paragraph.LastRangeIndex, position);
			return false;
		}
		void ApplyFormatting(int rangeIndex) {
			List<RangePropertyModifier> modifiers = new List<RangePropertyModifier>();
			string fontName;
			if (fonts.TryGetValue(state.FontIndex, out fontName))
				modifiers.Add(new FontNameModifier(fontName));
			// RTF sizes are half-points: \fs24 gives 12 and \fs21 gives 10.
			modifiers.Add(new FontSizeModifier(state.FontSize / 2));
			if (state.Bold)
				modifiers.Add(new RangeFontBoldModifier(true));
			if (state.Italic)
				modifiers.Add(new RangeFontItalicModifier(true));
			if (state.AllCaps)
				modifiers.Add(new RangeAllCapsModifier(true));
			if (state.Underline != 0)
				modifiers.Add(new RangeFontUnderlineTypeModifier(state.Underline));
			if (state.UnderlineWordsOnly)
				modifiers.Add(new RangeUnderlineWordsOnlyModifier(true));
			if (state.Strikeout != 0)
				modifiers.Add(new RangeFontStrikeoutTypeModifier(state.Strikeout));
			if (!state.ForeColor.IsEmpty)
				modifiers.Add(new RangeForeColorModifier(state.ForeColor));
			if (!state.BackColor.IsEmpty)
				modifiers.Add(new RangeBackColorModifier(state.BackColor));
			if (!state.UnderlineColor.IsEmpty)
				modifiers.Add(new RangeUnderlineColorModifier(state.UnderlineColor));
			if (state.Script != CharacterFormattingScript.Normal)
				modifiers.Add(new RangeScriptModifier(state.Script));
			TextRange range = (TextRange)documentManager.PieceTable.Ranges[rangeIndex];
			// One history entry for all the modifiers; finally keeps the transaction level
			// balanced if a modifier throws.
			documentManager.History.BeginTransaction();
			try {
				foreach (RangePropertyModifier modifier in modifiers)
					modifier.ModifyTextRange(documentManager, range, rangeIndex);
			}
			finally {
				documentManager.History.EndTransaction();
			}
		}
		#endregion
		#region Reading
		/// <summary>
		/// A closing brace without its opening one is passed over; groups left open at the end are
		/// closed there.
		/// </summary>
		public void Import(string rtf) {
			for (int i = 0; i < rtf.Length; ) {
				char c = rtf[i++];
				if (c == '{') {
					// Text is flushed before the push or pop so it is inserted with the formatting
					// it was read under.
					FlushText();
					states.Push(state);
				}
				else if (c == '}') {
					FlushText();
					if (states.Count > 0)
						EndGroup(states.Pop());
				}
				else if (c == '\\')
					i = ReadControl(rtf, i);
				else if (c != '\r' && c != '\n')
					AddChar(c);
			}
			FlushText();
		}
		void EndGroup(RtfState outer) {
			// Only the group that opened \pict inserts it, once \pngblip or \jpegblip was seen;
			// nested groups inside don't.
			if (state.Destination == Destination.Picture && outer.Destination != Destination.Picture && state.PictureKnown) {
				// Hex pairs; an odd last digit is dropped.
				byte[] data = new byte[text.Length / 2];
				for (int i = 0; i < data.Length; i++)
					data[i] = byte.Parse(text.ToString(i * 2, 2), NumberStyles.HexNumber);
				// The MemoryStream stays open, as Image.FromStream needs its stream for the
				// image's lifetime.
				InlinePictureInserter inserter = new InlinePictureInserter(documentManager.PieceTable, Image.FromStream(new MemoryStream(data)));
				// The picture takes one character of the grow buffer and of the log positions.
				Insert(inserter, " ");
			}
			if (state.Destination == Destination.Picture)
				text.Length = 0;
			state = outer;
		}
		void FlushText() {
			// Other destinations keep their own content in text, so it is not emptied here.
			if (state.Destination != Destination.Text)
				return;
			string value = text.ToString();
			text.Length = 0;
			InsertText(value);
		}
		void AddChar(char c) {
			if (skipCount > 0) {
				skipCount--;
				return;
			}
			switch (state.Destination) {
				case Destination.Text:
					text.Append(c);
					break;
				case Destination.FontTable:
					if (c != ';')
						text.Append(c);
					else {
						// Stored under the \f index met inside the font table.
						fonts[state.FontIndex] = text.ToString().Trim();
						text.Length = 0;
					}
					break;
				case Destination.ColorTable:
					if (c == ';') {
						// \cfN indexes this list in order; an entry with no components stays
						// empty, the automatic colour.
						colors.Add(color);
						color = Color.Empty;
					}
					break;
				case Destination.Picture:
					if (Uri.IsHexDigit(c))
						text.Append(c);
					break;
			}
		}
		/// <summary>
		/// Reads the control word or symbol after a backslash and returns where reading goes on.
		/// </summary>
		int ReadControl(string rtf, int i) {
			if (i >= rtf.Length)
				return i;
			char c = rtf[i];
			if (!Char.IsLetter(c)) {
				if (c == '\'' && i + 2 < rtf.Length)
					AddChar(AnsiEncoding.GetString(new byte[] { byte.Parse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber) })[0]);
				else if (c == '*')
					ignorable = true;
				else if (c == '\r' || c == '\n')
					ControlWord("\\par", false, 0);
				else if (c == '~')
					AddChar('\u00A0');
				else if (c == '\\' || c == '{' || c == '}')
					AddChar(c);
				// \' takes the quote and two hex digits.
				return c == '\'' ? i + 3 : i + 1;
			}
			int start = i;
			while (i < rtf.Length && Char.IsLetter(rtf[i]))
				i++;
			string word = "\\" + rtf.Substring(start, i - start);
			start = i;
			if (i < rtf.Length && rtf[i] == '-')
				i++;
			while (i < rtf.Length && Char.IsDigit(rtf[i]))
				i++;
			bool hasParameter = i > start;
			// A parameter outside int's range throws OverflowException.
			int parameter = hasParameter ? int.Parse(rtf.Substring(start, i - start), CultureInfo.InvariantCulture) : 0;
			// One space after a control word ends it and is not text.
			if (i < rtf.Length && rtf[i] == ' ')
				i++;
			ControlWord(word, hasParameter, parameter);
			return i;
		}
		void ControlWord(string word, bool hasParameter, int parameter) {
			// \b and \b1 switch on, \b0 off.
			bool on = !hasParameter || parameter != 0;
			bool destination = ignorable;
			ignorable = false;
			if (state.Destination == Destination.Skip)
				return;
			if (word == "\\u") {
				AddChar((char)(parameter < 0 ? parameter + 65536 : parameter));
				skipCount = state.UnicodeSkip;
				return;
			}
			// Flushed before any change so earlier text keeps its formatting.
			FlushText();
			if (word == "\\fonttbl")
				state.Destination = Destination.FontTable;
			else if (word == "\\colortbl")
				state.Destination = Destination.ColorTable;
			else if (word == RtfExportSR.Picture)
				state.Destination = Destination.Picture;
			else if (Array.IndexOf(SkippedDestinations, word) >= 0 || destination && "\\*" + word != RtfExportSR.ShapePicture)
				state.Destination = Destination.Skip;
			else if (word == "\\pngblip" || word == "\\jpegblip")
				state.PictureKnown = true;
			else if (word == "\\red")
				color = Color.FromArgb(parameter, color.G, color.B);
			else if (word == "\\green")
				color = Color.FromArgb(color.R, parameter, color.B);
			else if (word == "\\blue")
				color = Color.FromArgb(color.R, color.G, parameter);
			else if (word == "\\deff")
				defaultFontIndex = state.FontIndex = parameter;
			else if (word == "\\uc")
				state.UnicodeSkip = parameter;
			else if (word == RtfExportSR.EndOfParagraph)
				InsertParagraph();
			else if (word == RtfExportSR.ResetCharacterFormatting)
				ResetCharacterFormatting();
			else if (word == RtfExportSR.FontBold)
				state.Bold = on;
			else if (word == RtfExportSR.FontItalic)
				state.Italic = on;
			else if (word == RtfExportSR.AllCapitals)
				state.AllCaps = on;
			else if (word == RtfExportSR.FontStrikeout)
				state.Strikeout = on ? 1 : 0;
			else if (word + "1" == RtfExportSR.FontDoubleStrikeout)
				state.Strikeout = on ? 2 : 0;
			else if (word == "\\ulnone")
				state.Underline = 0;
			else if (word == RtfExportSR.FontUnderlineWordsOnly)
				state.UnderlineWordsOnly = on;
			else if (Array.IndexOf(UnderlineWords, word) >= 0)
				state.Underline = on ? Array.IndexOf(UnderlineWords, word) + 1 : 0;
			else if (word == RtfExportSR.FontNumber)
				state.FontIndex = parameter;
			else if (word == RtfExportSR.FontSize)
				state.FontSize = parameter;
			else if (word == RtfExportSR.RangeForegroundColor)
				state.ForeColor = GetColor(parameter);
			else if (word == RtfExportSR.RangeBackgroundColor)
				state.BackColor = GetColor(parameter);
			else if (word == RtfExportSR.RangeUnderlineColor)
				state.UnderlineColor = GetColor(parameter);
			else if (word == RtfExportSR.RangeSuperScript)
				state.Script = CharacterFormattingScript.Superscript;
			else if (word == RtfExportSR.RangeSubScript)
				state.Script = CharacterFormattingScript.Subscript;
			else if (word == "\\nosupersub")
				state.Script = CharacterFormattingScript.Normal;
		}
		void ResetCharacterFormatting() {
			RtfState plain = new RtfState();
			plain.Destination = state.Destination;
			plain.UnicodeSkip = state.UnicodeSkip;
			plain.FontIndex = defaultFontIndex;
			// Half-points, 12 pt.
			plain.FontSize = 24;
			state = plain;
		}
		/// <summary>
		/// An index past the table is the automatic colour, as is the table's usual empty first entry.
		/// </summary>
		Color GetColor(int index) {
			return index < colors.Count ? colors[index] : Color.Empty;
		}
		#endregion
	}
	#endregion
	#region XtraRichTextEditHelper
	public static class XtraRichTextEditHelper {
		/// <summary>
		/// Appends text to the document: RTF when it begins with "{\rtf", else plain text with a
		/// paragraph for each line.
		/// </summary>
		public static void LoadTextToDocumentManager(string text, DocumentManager documentManager) {
			RtfImporter importer = new RtfImporter(documentManager);
			// Ordinal and case-sensitive.
			if (text.StartsWith("{\\rtf", StringComparison.Ordinal)) {
				importer.Import(text);
				return;
			}
			// CRLF is joined first so it doesn't split into an extra empty line; a lone CR stays
			// in the text.
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				// n lines give n-1 paragraphs; a trailing newline leaves an empty last paragraph.
				if (i > 0)
					importer.InsertParagraph();
				importer.InsertText(lines[i]);
			}
		}
		public static string GetStringFromFile(string fileName) {
			// Uses a byte order mark if there is one, else UTF-8.
			return File.ReadAllText(fileName);
		}
	}
	#endregion
}
