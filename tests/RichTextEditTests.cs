/*
 * Checks RichTextEdit and its RepositoryItemRichTextEdit: registration, loading RTF from a string
 * or a file, drawing inside the indents, height calculation, Assign, clamping and the print brick
 * from GetBrick. The editor is 200 by 60 pixels, the height RedIn scans, and the screenshot and
 * pixel helpers come from RichTextDocumentTests.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraPrinting;
using Xunit;

namespace Security.Tests {
	/// <summary>
	/// The RichTextEdit editor and its repository item, registered as the host does it.
	/// </summary>
	public class RichTextEditTests {
		/// <summary>
		/// The colour table gives entry 1 as pure red and \cf1 selects it, so every drawn letter is
		/// red.
		/// </summary>
		const string RedText = @"{\rtf1{\colortbl;\red255\green0\blue0;}\cf1 Red words}";
		RichTextEdit edit;

		public RichTextEditTests() {
			// Registration comes before the editor is built, so its Properties are the rich text
			// item.
			RepositoryItemRichTextEdit.Register();
			edit = new RichTextEdit();
			edit.Size = new Size(200, 60);
		}
		RichTextEditViewInfo ViewInfo { get { return (RichTextEditViewInfo)edit.ViewInfo; } }
		/// <summary>
		/// Scans the columns from left to right, excluding right, over the full 60-pixel height.
		/// </summary>
		bool RedIn(Bitmap bitmap, int left, int right) {
			return RichTextDocumentTests.HasPixels(bitmap, Rectangle.FromLTRB(left, 0, right, 60), RichTextDocumentTests.IsRed);
		}

		[Fact]
		public void TheEditorShowsItsRtfInsideTheIndentsAndRepaintsOnChange() {
			using (Form form = new Form()) {
				form.Controls.Add(edit);
				form.Show();
				edit.Properties.HorizontalIndent = 20;
				edit.LoadText(RedText);
				Bitmap bitmap = RichTextDocumentTests.Screenshot(edit);
				// With indent 20 nothing red may be drawn left of x = 20, and the text must begin
				// within the next 40 pixels.
				Assert.False(RedIn(bitmap, 0, 20));
				Assert.True(RedIn(bitmap, 20, 60));
				edit.Properties.HorizontalIndent = 50;
				bitmap = RichTextDocumentTests.Screenshot(edit);
				Assert.False(RedIn(bitmap, 0, 50));
				Assert.True(RedIn(bitmap, 50, 90));
				string file = Path.GetTempFileName();
				File.WriteAllText(file, @"{\rtf1 other}");
				edit.LoadFile(file);
				// LoadFile sets EditValue to the file's text, which replaces the red words.
				Assert.Equal(@"{\rtf1 other}", edit.EditValue);
				Assert.False(RedIn(RichTextDocumentTests.Screenshot(edit), 0, 200));
			}
		}
		[Fact]
		public void TheHeightGrowsWithTheTextUpToMaxHeightUnlessCustom() {
			edit.LoadText("one");
			int oneLine = ViewInfo.CalcHeight(200);
			edit.LoadText("one\ntwo\nthree");
			int threeLines = ViewInfo.CalcHeight(200);
			// Three lines must measure more than twice the height of one.
			Assert.True(threeLines > oneLine * 2);
			edit.Properties.MaxHeight = oneLine;
			// Capped at one line, the height comes out one pixel above MaxHeight.
			Assert.Equal(oneLine + 1, ViewInfo.CalcHeight(200));
			edit.Properties.CustomHeight = 0;
			using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
				Assert.Equal(0, ((IHeightAdaptable)ViewInfo).CalcHeight(new GraphicsCache(graphics), 200));
		}
		[Fact]
		public void TheItemIsRegisteredOnceAsRichTextEdit() {
			// A second Register call must leave a single entry of the same type.
			RepositoryItemRichTextEdit.Register();
			Assert.Equal(typeof(RepositoryItemRichTextEdit), EditorRegistrationInfo.Default.Editors["RichTextEdit"].PropertiesType);
			Assert.IsType<RepositoryItemRichTextEdit>(edit.Properties);
		}
		[Fact]
		public void AssignCopiesTheFourValues() {
			RepositoryItemRichTextEdit source = new RepositoryItemRichTextEdit();
			source.HorizontalIndent = 7;
			source.VerticalIndent = 3;
			source.MaxHeight = 90;
			source.CustomHeight = 40;
			RepositoryItemRichTextEdit item = new RepositoryItemRichTextEdit();
			item.Assign(source);
			Assert.Equal(new[] { 7, 3, 90, 40 }, new[] { item.HorizontalIndent, item.VerticalIndent, item.MaxHeight, item.CustomHeight });
			// A plain RepositoryItem has none of the four values, so Assign leaves them as they
			// were.
			item.Assign(new RepositoryItem());
			Assert.Equal(7, item.HorizontalIndent);
		}
		[Fact]
		public void PropertiesClampTheirValues() {
			RepositoryItemRichTextEdit item = new RepositoryItemRichTextEdit();
			item.HorizontalIndent = -5;
			item.VerticalIndent = -1;
			item.MaxHeight = -10;
			item.CustomHeight = -7;
			// Negative values become 0, except CustomHeight, which reads back as -1.
			Assert.Equal(new[] { 0, 0, 0, -1 }, new[] { item.HorizontalIndent, item.VerticalIndent, item.MaxHeight, item.CustomHeight });
		}
		[Fact]
		public void GetBrickPrintsTheRtfWithBordersAndTheIndentsAsPadding() {
			RepositoryItemRichTextEdit item = new RepositoryItemRichTextEdit();
			item.VerticalIndent = 2;
			// The cell value is the RTF string.
			IRichTextBrick brick = (IRichTextBrick)item.GetBrick(new PrintCellHelperInfo(new PrintingSystem(), RedText));
			Assert.Equal(RedText, brick.RtfText);
			Assert.Equal(BorderSide.All, brick.Sides);
			Assert.Equal(1, brick.BorderWidth);
			// Only VerticalIndent was set, and it shows as the 2s in the padding.
			Assert.Equal(new PaddingInfo(4, 4, 2, 2), brick.Padding);
			Assert.Equal("", brick.Hint);
			// A value that is not a string gives the brick no RtfText.
			Assert.Null(((IRichTextBrick)item.GetBrick(new PrintCellHelperInfo(new PrintingSystem(), 5))).RtfText);
		}
	}
}
