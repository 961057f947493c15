/*
 * Drives the main window as a user would, through menu clicks and raised list events, each test in
 * a fresh temporary workspace from ProgramFixture. The tests check the resulting tab titles,
 * editor text, file paths, saved bytes and flags, then the parsing of source directives and the
 * extension table in FileType.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace QuickSharp.Tests
{
	public class EditorTests : ProgramFixture
	{
		[Fact]
		public void StartShowsMenusWorkspaceAndStatus()
		{
			File.WriteAllText(Workspaced("a.cs"), "");
			Directory.CreateDirectory(Workspaced("sub"));
			// The fixture's window is replaced so that the listing made at start-up includes the
			// entries written above.
			Form.Dispose();
			Form = new MainForm();
			Form.Show();

			string[] menus = Form.menuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")).ToArray();
			// The Plugins menu comes from plugin activation, between Tools and Windows.
			Assert.Equal(new[] { "File", "View", "Tools", "Plugins", "Windows" }, menus);
			Assert.Equal(new[] { "sub", "a.cs" }, Listed);
			Assert.True(Find<StatusStrip>(Form, "statusStrip").Visible);
		}

		[Fact]
		public void NewAndOpenByFileKind()
		{
			Menu("File", "New").PerformClick();
			Assert.Equal("Untitled1.cs", Form.ActiveDocument.TabText);
			Assert.Equal("", Form.ActiveDocument.sciEditor.Text);

			File.WriteAllText(Workspaced("a.sql"), "select 1;\r\nselect 2;");
			File.WriteAllText(Workspaced("b.exe"), "MZ");
			Directory.CreateDirectory(Workspaced("sub"));
			File.WriteAllText(Workspaced("sub/c.txt"), "");
			WorkspaceForm workspace = (WorkspaceForm)WorkspaceList.Parent;
			workspace.UpdateView();

			Select("a.sql");
			// The double-click goes through OnDoubleClick, so the list's own DoubleClick handlers
			// run.
			Raise(WorkspaceList, "OnDoubleClick", System.EventArgs.Empty);
			EditorForm editor = Form.ActiveDocument;
			Assert.Equal("a.sql", editor.TabText);
			Assert.Equal("select 1;\r\nselect 2;", editor.sciEditor.Text);
			Assert.Equal(Workspaced("a.sql"), editor.FilePath);
			Assert.False(editor.sciEditor.Modified);

			Form.OpenFile(Workspaced("b.exe"));
			// Opening "b.exe" opens nothing, so the same editor stays active.
			Assert.Same(editor, Form.ActiveDocument);

			Select("sub");
			Raise(WorkspaceList, "OnDoubleClick", System.EventArgs.Empty);
			Assert.Equal(Workspaced("sub"), Directory.GetCurrentDirectory());
			Assert.Equal(new[] { "c.txt" }, Listed);
		}

		[Fact]
		public void EditMarksTabShowsCaretAndTogglesWhiteSpace()
		{
			Menu("File", "New").PerformClick();
			EditorForm first = Form.ActiveDocument;
			first.sciEditor.Text = "ab\r\ncde";
			// Changing the text adds "*" to the tab.
			Assert.Equal("Untitled1.cs*", first.TabText);

			// In "ab\r\ncde" the second line starts at 4, so caret 6 is offset 2, shown one-based
			// as Ln 2, Col 3.
			first.sciEditor.SelectionStart = 6;
			first.UpdateCursorPosition();
			Assert.Equal("Ln 2    Col 3", Form.CursorPosition);

			Menu("View", "White Space").PerformClick();
			Assert.Equal(ScintillaNet.WhiteSpaceMode.VisibleAlways, first.sciEditor.WhiteSpace.Mode);
			Assert.True(Form.viewWhiteSpaceToolStripMenuItem.Checked);

			Menu("File", "New").PerformClick();
			// A new editor's white space is invisible, so the item unchecks; switching back to the
			// first editor checks it again.
			Assert.False(Form.viewWhiteSpaceToolStripMenuItem.Checked);

			// Opening the drop-down raises DropDownOpening, which builds the items clicked next.
			Menu("Windows").ShowDropDown();
			Menu("Windows", "Untitled1.cs*").PerformClick();
			Assert.Same(first, Form.ActiveDocument);
			Assert.True(Form.viewWhiteSpaceToolStripMenuItem.Checked);
		}

		[Fact]
		public void SaveWritesExactTextAndRefreshesWorkspace()
		{
			Menu("File", "New").PerformClick();
			EditorForm editor = Form.ActiveDocument;
			editor.sciEditor.Text = "über\r\nline";
			// Save As ends in SaveFile with the chosen path.
			Assert.True(editor.SaveFile(Workspaced("x.cs")));
			// The expected bytes are UTF-8 with no preamble: "ü" takes two bytes and "\r\n" is
			// kept.
			Assert.Equal(Encoding.UTF8.GetBytes("über\r\nline"), File.ReadAllBytes(Workspaced("x.cs")));
			Assert.Equal("x.cs", editor.TabText);
			Assert.Contains("x.cs", Listed);

			editor.sciEditor.Text = "changed";
			Menu("File", "Save").PerformClick();
			Assert.Equal("changed", File.ReadAllText(Workspaced("x.cs")));
			Assert.Equal("x.cs", editor.TabText);
		}

		[Fact]
		public void CloseRemovesTheActiveDocument()
		{
			Menu("File", "New").PerformClick();
			Menu("File", "Close").PerformClick();
			Assert.Null(Form.ActiveDocument);
		}

		[Fact]
		public void SourceDirectives()
		{
			Menu("File", "New").PerformClick();
			EditorForm editor = Form.ActiveDocument;
			// Only the first "//@" line's text is expected as runtime arguments, while every "//$"
			// line joins the compiler options, including one with leading spaces and one after a
			// bare "\n".
			editor.sciEditor.Text = "//@ a b\r\n  //$/debug\n//@ later\n//$/r:x.dll\n//& RunInOwnWindow\nclass A { static void Main(string[] args) {} }";
			Assert.True(editor.SourceFileHasMain());
			Assert.Equal(" a b", editor.GetRuntimeArgs());
			Assert.Equal(" /debug /r:x.dll", editor.GetCompilerOptions());
			Assert.True(editor.GetFileSettings().RunInOwnWindow);

			// A lower-case "main" does not count, and with no directives the arguments are empty
			// and RunInOwnWindow is false.
			editor.sciEditor.Text = "static int main() {}";
			Assert.False(editor.SourceFileHasMain());
			Assert.Equal("", editor.GetRuntimeArgs());
			Assert.False(editor.GetFileSettings().RunInOwnWindow);
		}

		[Fact]
		public void FileTypeClassifiesExtensions()
		{
			// Extensions match whatever their case.
			FileType html = new FileType(".HTML");
			Assert.Equal(new[] { FileType.IconHtml, FileType.OpenAsText, FileType.RunAsWeb, FileType.SyntaxHtml },
				new[] { html.IconCode, html.OpenAsCode, html.RunAsCode, html.SyntaxCode });
			Assert.Equal(FileType.OpenAsBinary, new FileType(".dll").OpenAsCode);
			Assert.Equal(FileType.OpenAsSqlite, new FileType(".sqlite").OpenAsCode);
			Assert.Equal(FileType.SyntaxCs, new FileType(".cs").SyntaxCode);
			// An unknown extension still opens as text but runs as nothing.
			FileType unknown = new FileType(".zzz");
			Assert.Equal(new[] { FileType.IconUnknown, FileType.OpenAsText, FileType.RunAsNone, FileType.SyntaxText },
				new[] { unknown.IconCode, unknown.OpenAsCode, unknown.RunAsCode, unknown.SyntaxCode });
		}
	}
}
