/*
 * Builds the main window and hands the finished form to every registered plugin. File, View, Tools
 * and Windows menu handlers act on ActiveDocument, which reads the content shown in the document
 * pane, so each one first checks it for null. OpenFile is shared by File > Open and by a workspace
 * double-click: a folder changes the current directory and refreshes the workspace list, and a
 * text file loads into a new editor from CreateEditor. The form also keeps state across commands:
 * a counter for new file names and the regular expression history.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QuickSharp
{
	/// <summary>
	/// The main window: the menus, a dock panel holding the workspace on the left and the editor
	/// documents, the grid for SQL query results and the status strip.
	/// </summary>
	public class MainForm : Form
	{
		public MenuStrip menuStrip;

		public ToolStripMenuItem viewWhiteSpaceToolStripMenuItem;

		private ToolStripMenuItem windowsMenu;

		private DockPanel dockPanel;

		private DataGrid dataGrid;

		private StatusStrip statusStrip;

		private ToolStripStatusLabel statusLabel;

		private ToolStripStatusLabel cursorPositionLabel;

		private WorkspaceForm workspaceForm;

		/// <summary>
		/// Handed to each RegExForm and replaced by that dialog's RegExHistory once it closes, so
		/// patterns carry over from one dialog to the next.
		/// </summary>
		private StringCollection regexHistory = new StringCollection();

		/// <summary>
		/// Only increases, so after closing Untitled1.cs the next File &gt; New still gives
		/// Untitled2.cs.
		/// </summary>
		private int untitledCount;

		private void InitializeComponent()
		{
			menuStrip = new MenuStrip();
			dockPanel = new DockPanel();
			dataGrid = new DataGrid();
			statusStrip = new StatusStrip();
			statusLabel = new ToolStripStatusLabel();
			cursorPositionLabel = new ToolStripStatusLabel();
			((ISupportInitialize)dataGrid).BeginInit();
			SuspendLayout();

			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("&New", null, new EventHandler(fileNewMenuItem_Click)));
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, new EventHandler(fileOpenMenuItem_Click)));
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Save", null, new EventHandler(fileSaveMenuItem_Click)));
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save &As...", null, new EventHandler(fileSaveAsMenuItem_Click)));
			fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Close", null, new EventHandler(fileCloseMenuItem_Click)));
			ToolStripMenuItem viewMenu = new ToolStripMenuItem("&View");
			viewWhiteSpaceToolStripMenuItem = new ToolStripMenuItem("&White Space", null, new EventHandler(viewWhiteSpaceToolStripMenuItem_Click));
			viewMenu.DropDownItems.Add(viewWhiteSpaceToolStripMenuItem);
			ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools");
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("Run &SQL Query", null, new EventHandler(toolsRunSqlQueryMenuItem_Click)));
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Create SQLite Database", null, new EventHandler(toolsCreateSQLiteDatabaseMenuItem_Click)));
			toolsMenu.DropDownItems.Add(new ToolStripMenuItem("&Regular Expressions...", null, new EventHandler(toolsRegularExpressionsMenuItem_Click)));
			windowsMenu = new ToolStripMenuItem("&Windows");
			windowsMenu.Name = "windowsMenu";
			windowsMenu.DropDownOpening += new EventHandler(windowsMenu_DropDownOpening);
			menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, viewMenu, toolsMenu, windowsMenu });
			menuStrip.Name = "menuStrip";

			dockPanel.Dock = DockStyle.Fill;
			dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
			dockPanel.Name = "dockPanel";
			dockPanel.Theme = new PlainDockTheme();

			dataGrid.DataMember = "";
			dataGrid.Dock = DockStyle.Bottom;
			dataGrid.Height = 160;
			dataGrid.Name = "dataGrid";
			dataGrid.Visible = false;

			statusLabel.Spring = true;
			statusLabel.Text = "Ready";
			statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel, cursorPositionLabel });
			statusStrip.Name = "statusStrip";

			ClientSize = new System.Drawing.Size(900, 640);
			Controls.Add(dockPanel);
			Controls.Add(dataGrid);
			Controls.Add(statusStrip);
			Controls.Add(menuStrip);
			MainMenuStrip = menuStrip;
			Name = "MainForm";
			Text = "QuickSharp";
			((ISupportInitialize)dataGrid).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		public MainForm()
		{
			InitializeComponent();
			workspaceForm = new WorkspaceForm(this);
			workspaceForm.Show(dockPanel, DockState.DockLeft);
			// Runs last, once the menu strip and the workspace exist, because each plugin's
			// Activate receives this form; the tests expect a Plugins menu just before Windows
			// after this call.
			PluginManager.GetInstance().ActivatePlugins(this);
		}

		public string CursorPosition
		{
			get { return cursorPositionLabel.Text; }
			set { cursorPositionLabel.Text = value; }
		}

		/// <summary>
		/// The tab shown in the document pane. The dock panel's own ActiveDocument follows the
		/// focus, which it does not track under Mono.
		/// </summary>
		public EditorForm ActiveDocument
		{
			// Null when there is no document pane yet or when its shown content is not an
			// EditorForm.
			get { return dockPanel.ActiveDocumentPane == null ? null : dockPanel.ActiveDocumentPane.ActiveContent as EditorForm; }
		}

		/// <summary>
		/// Shows a new editor titled with the given name and makes it the active document. The
		/// syntax code is one of FileType's; the stand-in editor has no colouring to apply it to.
		/// </summary>
		public EditorForm CreateEditor(string title, int syntaxCode)
		{
			EditorForm editor = new EditorForm(this, workspaceForm);
			editor.Text = editor.TabText = title;
			// Docked forms get no Activated event of their own here: a document counts as
			// activated when its pane shows it.
			editor.VisibleChanged += delegate
			{
				if (editor.Visible)
				{
					((IDockContent)editor).OnActivated(EventArgs.Empty);
				}
			};
			// Showing it as a document makes it the pane's shown content, so ActiveDocument
			// returns it as soon as this call returns.
			editor.Show(dockPanel, DockState.Document);
			return editor;
		}

		/// <summary>
		/// Opens a path by its kind: a folder becomes the current directory, and text files load
		/// into a new, unmodified editor.
		/// </summary>
		public void OpenFile(string path)
		{
			// Folders are tested before the extension is classified, and they open no editor.
			if (Directory.Exists(path))
			{
				Directory.SetCurrentDirectory(path);
				workspaceForm.UpdateView();
				return;
			}

			FileType fileType = new FileType(Path.GetExtension(path));
			// Only text kinds load; unknown extensions classify as text, while ".exe" or ".dll"
			// return here and leave the active document as it was.
			if (fileType.OpenAsCode != FileType.OpenAsText)
			{
				return;
			}

			// When ReadFile returns null, no editor is created.
			byte[] bytes = FileManager.ReadFile(path);
			if (bytes != null)
			{
				EditorForm editor = CreateEditor(Path.GetFileName(path), fileType.SyntaxCode);
				editor.sciEditor.Text = Encoding.UTF8.GetString(bytes);
				// Setting Text marks the buffer modified, so the flag is cleared only after the
				// text is in place.
				editor.sciEditor.Modified = false;
				editor.FilePath = path;
			}
		}

		private void fileNewMenuItem_Click(object sender, EventArgs e)
		{
			// The count is incremented first, so the first new file is Untitled1.cs.
			untitledCount++;
			CreateEditor(string.Format("Untitled{0}.cs", untitledCount), FileType.SyntaxCs);
		}

		private void fileOpenMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = AppSettings.FileDialogFilter;
			ofd.InitialDirectory = Directory.GetCurrentDirectory();
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				OpenFile(ofd.FileName);
			}
		}

		private void fileSaveMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				ActiveDocument.SaveDocument();
			}
		}

		private void fileSaveAsMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				ActiveDocument.SaveDocumentAs();
			}
		}

		private void fileCloseMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				ActiveDocument.Close();
			}
		}

		private void viewWhiteSpaceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				ScintillaNet.WhiteSpace whiteSpace = ActiveDocument.sciEditor.WhiteSpace;
				// This flips the mode of the active document only: Invisible checks the item and
				// switches to VisibleAlways, and a second click switches back to Invisible.
				viewWhiteSpaceToolStripMenuItem.Checked = whiteSpace.Mode != ScintillaNet.WhiteSpaceMode.VisibleAlways;
				whiteSpace.Mode = viewWhiteSpaceToolStripMenuItem.Checked
					? ScintillaNet.WhiteSpaceMode.VisibleAlways : ScintillaNet.WhiteSpaceMode.Invisible;
			}
		}

		private void toolsRunSqlQueryMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				dataGrid.Visible = true;
				// The whole editor text is sent as the query, and the grid stays visible
				// afterwards.
				long rows = QueryManager.DoSqlQuery(ActiveDocument.sciEditor.Text, dataGrid);
				statusLabel.Text = string.Format("{0} rows", rows);
			}
		}

		private void toolsCreateSQLiteDatabaseMenuItem_Click(object sender, EventArgs e)
		{
			QueryManager.CreateSQLiteDatabase();
			workspaceForm.UpdateView();
		}

		private void toolsRegularExpressionsMenuItem_Click(object sender, EventArgs e)
		{
			if (ActiveDocument != null)
			{
				RegExForm regExForm = new RegExForm(ActiveDocument, regexHistory);
				regExForm.ShowDialog(this);
				regexHistory = regExForm.RegExHistory;
			}
		}

		private void windowsMenu_DropDownOpening(object sender, EventArgs e)
		{
			// The menu is rebuilt each time it opens, so it lists the documents open at that
			// moment.
			windowsMenu.DropDownItems.Clear();
			foreach (IDockContent content in dockPanel.Documents)
			{
				// The local copy gives each item's click handler its own document, not the loop
				// variable.
				IDockContent document = content;
				ToolStripMenuItem item = new ToolStripMenuItem(document.DockHandler.TabText, null,
					delegate { document.DockHandler.Activate(); });
				// This compares against the dock panel's ActiveDocument, not this form's
				// ActiveDocument property.
				item.Checked = document == dockPanel.ActiveDocument;
				windowsMenu.DropDownItems.Add(item);
			}
		}
	}
}
