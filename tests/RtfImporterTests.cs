/*
 * Loads RTF or plain text through LoadTextToDocumentManager and checks the resulting ranges:
 * flattened text, paragraph count, run formatting and the picture. DocumentText writes each
 * paragraph mark as "|", so the document's closing mark always adds a trailing "|". Plain text
 * becomes one paragraph per line, and RTF destinations the importer skips leave no text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DevExpress.XtraRichTextEdit;
using Xunit;

namespace Security.Tests {
	/// <summary>
	/// RTF and plain text loaded into a document through XtraRichTextEditHelper.
	/// </summary>
	public class RtfImporterTests {
		DocumentManager document = new DocumentManager();

		void Load(string text) {
			XtraRichTextEditHelper.LoadTextToDocumentManager(text, document);
		}
		string Text(Range range) {
			return document.PieceTable.GrowBuffer.ToString(range.StartIndex, range.Length);
		}
		TextRange Run(string text) {
			// Single throws unless exactly one text run has this text, so the fixture's runs must
			// all differ.
			return document.PieceTable.Ranges.OfType<TextRange>().Single(r => Text(r) == text);
		}
		string DocumentText() {
			return String.Concat(document.PieceTable.Ranges.Select(r => r is ParagraphRange ? "|" : Text(r)));
		}

		[Fact]
		public void AFileLoadsWithItsParagraphsFormattingAndPicture() {
			MemoryStream png = new MemoryStream();
			new Bitmap(4, 3).Save(png, ImageFormat.Png);
			string file = Path.GetTempFileName();
			// The PNG bytes are written as hex without dashes, the form RTF picture data takes.
			File.WriteAllText(file, @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}{\f1 Courier New;}}{\colortbl;\red255\green0\blue0;}" + "\r\n" +
				@"{\info{\title Hidden}}Plain {\b bold} {\i italic} {\cf1 red} {\fs40 big}\par" + "\r\n" +
				@"{\f1\uldb\'e9t\'e9\u8364?}{\super x}{\pict\pngblip " + BitConverter.ToString(png.ToArray()).Replace("-", "") + @"}\par}");
			Load(XtraRichTextEditHelper.GetStringFromFile(file));
			// The picture range contributes a space, and the three marks come from the two \par
			// and the closing mark.
			Assert.Equal("Plain bold italic red big|été€x ||", DocumentText());
			Assert.Equal(3, document.PieceTable.Paragraphs.Count);
			Assert.Equal(new object[] { "Arial", 12, false }, new object[] { Run("Plain ").FontName, Run("Plain ").FontSize, Run("Plain ").FontBold });
			Assert.True(Run("bold").FontBold);
			Assert.True(Run("italic").FontItalic);
			Assert.Equal(Color.FromArgb(255, 0, 0), Run("red").ForeColor);
			Assert.Equal(20, Run("big").FontSize);
			Assert.Equal(new object[] { "Courier New", 6 }, new object[] { Run("été€").FontName, Run("été€").FontUnderlineType });
			Assert.Equal(CharacterFormattingScript.Superscript, Run("x").Script);
			Assert.Equal(4, document.PieceTable.Ranges.OfType<InlinePictureRange>().Single().Image.Width);
			Assert.True(document.History.Items.Count > 10);
		}
		[Fact]
		public void PlainTextLoadsAParagraphPerLine() {
			Load("first line\r\nsecond");
			Assert.Equal("first line|second|", DocumentText());
			document.Clear();
			// Empty text leaves only the closing mark.
			Load("");
			Assert.Equal("|", DocumentText());
		}
		[Fact]
		public void UnknownDestinationsAreSkippedAndUnbalancedBracesPassedOver() {
			Load(@"{\rtf1 a{\*\unknown hidden}b{\stylesheet{\s0 Normal;}} c}}} d");
			// The starred group, the stylesheet and the extra closing braces leave no text, and
			// the text after them still loads.
			Assert.Equal("ab c d|", DocumentText());
			document.Clear();
			// An unclosed group still applies its bold to the text inside it.
			Load(@"{\rtf1 {\b open");
			Assert.True(Run("open").FontBold);
		}
	}
}
