/*
 * Lists the process's current directory; UpdateView rebuilds the whole list from disk and runs
 * after each change, from this form or from the main window. Each item's Tag holds its full path,
 * which the handlers act on. The context-menu commands call FileManager and then read the
 * directory again, and a double-click passes the path to MainForm.OpenFile.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QuickSharp
{
	/// <summary>
	/// Lists the current directory, folders first in bold, and offers the workspace file
	/// operations on its context menu. A double-click opens the item through the main window.
	/// </summary>
	public class WorkspaceForm : DockContent
	{
		private IContainer components;

		private ListView listView;

		private ContextMenuStrip contextMenuStrip;

		private MainForm mainForm;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			listView = new ListView();
			contextMenuStrip = new ContextMenuStrip(components);
			SuspendLayout();
			contextMenuStrip.Items.Add("&Rename", null, new EventHandler(renameMenuItem_Click));
			contextMenuStrip.Items.Add("&Clone", null, new EventHandler(cloneMenuItem_Click));
			contextMenuStrip.Items.Add("&Delete", null, new EventHandler(deleteMenuItem_Click));
			contextMenuStrip.Items.Add("Copy from &Home...", null, new EventHandler(copyFromHomeMenuItem_Click));
			listView.ContextMenuStrip = contextMenuStrip;
			listView.Dock = DockStyle.Fill;
			listView.LabelEdit = true;
			listView.MultiSelect = false;
			listView.Name = "listView";
			listView.View = View.List;
			listView.DoubleClick += new EventHandler(listView_DoubleClick);
			listView.AfterLabelEdit += new LabelEditEventHandler(listView_AfterLabelEdit);
			ClientSize = new System.Drawing.Size(220, 400);
			Controls.Add(listView);
			HideOnClose = true;
			Name = "WorkspaceForm";
			Text = TabText = "Workspace";
			ResumeLayout(false);
		}

		public WorkspaceForm(MainForm mainForm)
		{
			InitializeComponent();
			this.mainForm = mainForm;
			UpdateView();
		}

		public void UpdateView()
		{
			string directory = Directory.GetCurrentDirectory();
			ToolTipText = directory;
			string[] folders = Directory.GetDirectories(directory);
			string[] files = Directory.GetFiles(directory);
			// Folders and files are sorted apart, so every folder lists before any file; for
			// example, "sub" comes before "a.cs".
			Array.Sort(folders);
			Array.Sort(files);

			listView.BeginUpdate();
			listView.Items.Clear();
			foreach (string folder in folders)
			{
				ListViewItem item = listView.Items.Add(Path.GetFileName(folder));
				item.Font = new System.Drawing.Font(listView.Font, System.Drawing.FontStyle.Bold);
				item.Tag = folder;
			}
			foreach (string file in files)
			{
				listView.Items.Add(Path.GetFileName(file)).Tag = file;
			}
			listView.EndUpdate();
		}

		private string SelectedPath
		{
			// At most one item can be selected, since MultiSelect is off.
			get { return listView.SelectedItems.Count == 0 ? null : (string)listView.SelectedItems[0].Tag; }
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (SelectedPath != null)
			{
				mainForm.OpenFile(SelectedPath);
			}
		}

		private void renameMenuItem_Click(object sender, EventArgs e)
		{
			if (SelectedPath != null)
			{
				listView.SelectedItems[0].BeginEdit();
			}
		}

		private void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// The edited label is dropped: the list is read again from the directory.
			e.CancelEdit = true;
			// A null label means the edit ended without a change, and an empty one would be no
			// name, so neither case renames.
			if (!string.IsNullOrEmpty(e.Label))
			{
				string path = (string)listView.Items[e.Item].Tag;
				FileManager.RenameFile(path, e.Label, Directory.Exists(path));
				// The refresh is deferred until the edit event has returned, so the items are not
				// cleared while the ListView is still finishing the edit.
				BeginInvoke(new MethodInvoker(UpdateView));
			}
		}

		private void cloneMenuItem_Click(object sender, EventArgs e)
		{
			if (SelectedPath != null)
			{
				// Only the file name is passed, not its full path.
				FileManager.CloneFileInWorkspace(Path.GetFileName(SelectedPath));
				UpdateView();
			}
		}

		private void deleteMenuItem_Click(object sender, EventArgs e)
		{
			if (SelectedPath != null)
			{
				FileManager.DeleteWithUndo(SelectedPath);
				UpdateView();
			}
		}

		private void copyFromHomeMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.InitialDirectory = AppSettings.QuickSharpHomeDirectory;
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				// The item is named by file name only, whichever folder was browsed to.
				FileManager.CopyItemToWorkspace(Path.GetFileName(ofd.FileName));
				UpdateView();
			}
		}
	}
}
