/*
 * Static table of RTF control words and delimiters for writing RTF; most are bare words to which a
 * writer appends a numeric parameter, such as FontSize followed by 24 for a 12-point font.
 */
using System.Resources;
using DevExpress.XtraRichTextEdit;
using System.Drawing.Imaging;
namespace DevExpress.XtraRichTextEdit.RtfExport.Native {
	#region RtfExportSR
	public class RtfExportSR {
		/// <summary>
		/// Braces open and close an RTF group; formatting set inside a group is undone at its
		/// closing brace.
		/// </summary>
		public static readonly string OpenGroup = "{";
		public static readonly string CloseGroup = "}";
		/// <summary>
		/// \pard and \plain reset paragraph and character formatting to defaults, so properties
		/// written after them do not inherit earlier ones.
		/// </summary>
		public static readonly string ResetParagraphProperties = "\\pard";
		public static readonly string ResetCharacterFormatting = "\\plain";
		public static readonly string EndOfParagraph = "\\par";
		public static readonly string LeftAlignment = "\\ql";
		public static readonly string RightAlignment = "\\qr";
		public static readonly string CenterAlignment = "\\qc";
		public static readonly string JustifyAlignment = "\\qj";
		/// <summary>
		/// Indents and spacing take a signed value in twips, 1440 per inch; a half-inch first-line
		/// indent is written as \fi720.
		/// </summary>
		public static readonly string FirstLineIndentInTwips = "\\fi";
		public static readonly string LeftIndentInTwips = "\\li";
		/// <summary>
		/// The \lin and \rin forms are the logical indents, applied to the leading and trailing
		/// side of the line.
		/// </summary>
		public static readonly string LeftIndentInTwips_Lin = "\\lin";
		public static readonly string RightIndentInTwips = "\\ri";
		public static readonly string RightIndentInTwips_Rin = "\\rin";
		public static readonly string AutomaticHyphenation = "\\hyphauto";
		public static readonly string RtfLineSpacingValue = "\\sl";
		/// <summary>
		/// With \slmult1 the \sl value is a multiple of single spacing in 240ths, so \sl360\slmult1
		/// gives one and a half lines.
		/// </summary>
		public static readonly string RtfLineSpacingMultiple = "\\slmult";
		public static readonly string SpaceBefore = "\\sb";
		public static readonly string SpaceAfter = "\\sa";
		/// <summary>
		/// Tab alignment and leader words describe the tab stop whose \tx position follows them.
		/// </summary>
		public static readonly string CenteredTab = "\\tqc";
		public static readonly string DecimalTab = "\\tqdec";
		public static readonly string FlushRightTab = "\\tqr";
		public static readonly string TabLeaderDots = "\\tldot";
		public static readonly string TabLeaderEqualSign = "\\tleq";
		public static readonly string TabLeaderHyphens = "\\tlhyph";
		public static readonly string TabLeaderMiddleDots = "\\tlmdot";
		public static readonly string TabLeaderThickLine = "\\tlth";
		public static readonly string TabLeaderUnderline = "\\tlul";
		public static readonly string TabPosition = "\\tx";
		public static readonly string AllCapitals = "\\caps";
		/// <summary>
		/// Toggle words turn on with no parameter and off with 0, as in \b0; \striked1 already
		/// carries its parameter.
		/// </summary>
		public static readonly string FontBold = "\\b";
		public static readonly string FontItalic = "\\i";
		public static readonly string FontStrikeout = "\\strike";
		public static readonly string FontDoubleStrikeout = "\\striked1";
		public static readonly string FontUnderline = "\\ul";
		public static readonly string FontUnderlineDotted = "\\uld";
		public static readonly string FontUnderlineDashed = "\\uldash";
		public static readonly string FontUnderlineDashDotted = "\\uldashd";
		public static readonly string FontUnderlineDashDotDotted = "\\uldashdd";
		public static readonly string FontUnderlineDouble = "\\uldb";
		public static readonly string FontUnderlineHeavyWave = "\\ulhwave";
		public static readonly string FontUnderlineLongDashed = "\\ulldash";
		public static readonly string FontUnderlineThickSingle = "\\ulth";
		public static readonly string FontUnderlineThickDotted = "\\ulthd";
		public static readonly string FontUnderlineThickDashed = "\\ulthdash";
		public static readonly string FontUnderlineThickDashDotted = "\\ulthdashd";
		public static readonly string FontUnderlineThickDashDotDotted = "\\ulthdashdd";
		public static readonly string FontUnderlineThickLongDashed = "\\ulthldash";
		public static readonly string FontUnderlineDoubleWave = "\\ululdbwave";
		public static readonly string FontUnderlineWave = "\\ulwave";
		public static readonly string FontUnderlineWordsOnly = "\\ulw";
		/// <summary>
		/// \f selects a font by its index in the font table, and \fs gives the size in half-points.
		/// </summary>
		public static readonly string FontNumber = "\\f";
		public static readonly string FontSize = "\\fs";
		/// <summary>
		/// Color words take an index into the color table.
		/// </summary>
		public static readonly string RangeBackgroundColor = "\\chcbpat";
		public static readonly string RangeForegroundColor = "\\cf";
		public static readonly string RangeUnderlineColor = "\\ulc";
		public static readonly string RangeSuperScript = "\\super";
		public static readonly string RangeSubScript = "\\sub";
		public static readonly string Picture = "\\pict";
		public static readonly string PictureWidth = "\\picw";
		public static readonly string PictureHeight = "\\pich";
		/// <summary>
		/// Goal sizes are in twips, and scale values are in percent.
		/// </summary>
		public static readonly string PictureDesiredWidth = "\\picwgoal";
		public static readonly string PictureDesiredHeight = "\\pichgoal";
		public static readonly string PictureScaleX = "\\picscalex";
		public static readonly string PictureScaleY = "\\picscaley";
		/// <summary>
		/// \* marks a destination that readers may skip if they do not know it, so \shppict carries
		/// the picture for readers that do, while \nonshppict carries an alternative.
		/// </summary>
		public static readonly string ShapePicture = "\\*\\shppict";
		public static readonly string NonShapePicture = "\\nonshppict";
		/// <summary>
		/// A space ends a control word before following text.
		/// </summary>
		public static readonly string Space = " ";
		public static readonly string CLRF = "\r\n";
	}
	#endregion
}
