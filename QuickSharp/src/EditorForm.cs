/*
 * A docking tab that hosts a Scintilla editor for one source file. Saving goes from SaveDocument
 * to SaveDocumentAs when the file has no path yet, and then to SaveFile, which updates the path,
 * the tab title and the workspace view. Directive comments in the text supply run arguments (//@),
 * compiler options (//$) and file settings (//&). Editor events keep the main form's cursor
 * display and whitespace menu item in step with this tab. A trailing "*" on the tab marks unsaved
 * changes, and closing a modified tab asks the user first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QuickSharp
{
	public class EditorForm : DockContent
	{
		private IContainer components;

		public ScintillaNet.Scintilla sciEditor;

		private MainForm mainForm;

		private WorkspaceForm workspaceForm;

		public string FilePath;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires the editor's key, mouse, focus and modified events, and the form's Activated and
		/// FormClosing events, to the handlers below.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditorForm));
			sciEditor = new ScintillaNet.Scintilla();
			((ISupportInitialize)sciEditor).BeginInit();
			base.SuspendLayout();
			sciEditor.Dock = DockStyle.Fill;
			sciEditor.Folding.Flags = ScintillaNet.FoldFlag.LineAfterContracted;
			sciEditor.Font = new System.Drawing.Font("Courier New", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			sciEditor.Indentation.SmartIndentType = ScintillaNet.SmartIndent.CPP;
			sciEditor.Indentation.TabWidth = 4;
			sciEditor.IsBraceMatching = true;
			sciEditor.Location = new System.Drawing.Point(0, 0);
			sciEditor.Margins.Margin0.Width = 32;
			sciEditor.Margins.Margin2.Width = 16;
			sciEditor.Name = "sciEditor";
			sciEditor.Size = new System.Drawing.Size(358, 317);
			sciEditor.TabIndex = 0;
			sciEditor.KeyUp += new KeyEventHandler(sciEditor_KeyUp);
			sciEditor.Leave += new EventHandler(sciEditor_Leave);
			sciEditor.MouseClick += new MouseEventHandler(sciEditor_MouseClick);
			sciEditor.Enter += new EventHandler(sciEditor_Enter);
			sciEditor.ModifiedChanged += new EventHandler(sciEditor_ModifiedChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(358, 317);
			base.Controls.Add(sciEditor);
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.Name = "EditorForm";
			base.TabText = "EditorForm";
			Text = "EditorForm";
			base.Activated += new EventHandler(EditorForm_Activated);
			base.FormClosing += new FormClosingEventHandler(EditorForm_FormClosing);
			((ISupportInitialize)sciEditor).EndInit();
			base.ResumeLayout(false);
		}

		public EditorForm(MainForm mainForm, WorkspaceForm workspaceForm)
		{
			InitializeComponent();
			this.mainForm = mainForm;
			this.workspaceForm = workspaceForm;
		}

		/// <summary>
		/// Returns true without writing when there are no changes. A document with no path yet goes
		/// through the save dialog.
		/// </summary>
		public bool SaveDocument()
		{
			if (!sciEditor.Modified)
			{
				return true;
			}

			if (string.IsNullOrEmpty(FilePath))
			{
				return SaveDocumentAs();
			}
			else
			{
				return SaveFile(FilePath);
			}
		}

		/// <summary>
		/// Suggests the tab's Text as the file name and uses its extension as the default. Returns
		/// false if the dialog is cancelled.
		/// </summary>
		public bool SaveDocumentAs()
		{
			FileInfo fi = new FileInfo(Text);
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = AppSettings.FileDialogFilter;
			sfd.DefaultExt = fi.Extension;
			sfd.InitialDirectory = Directory.GetCurrentDirectory();
			sfd.FileName = Text;
			DialogResult dr = sfd.ShowDialog();
			if (dr == DialogResult.OK)
			{
				return SaveFile(sfd.FileName);
			}
			return false;
		}

		/// <summary>
		/// Only a successful write clears Modified, which raises ModifiedChanged and removes the
		/// "*". It then records the path and retitles the tab with the bare file name.
		/// </summary>
		public bool SaveFile(string path)
		{
			if (FileManager.WriteFile(path, sciEditor.RawText))
			{
				sciEditor.Modified = false;
				FilePath = path;
				FileInfo fi = new FileInfo(path);
				Text = TabText = fi.Name;
				workspaceForm.UpdateView();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The column counts from 1 at the line start. For example, a selection starting at offset
		/// 104 on a line that begins at 100 shows Col 5.
		/// </summary>
		public void UpdateCursorPosition()
		{
			mainForm.CursorPosition = string.Format("Ln {0}    Col {1}",
				(sciEditor.Lines.Current.VisibleLineNumber + 1),
				(sciEditor.Lines.Current.SelectionStartPosition - sciEditor.Lines.Current.StartPosition + 1));
		}

		/// <summary>
		/// Matches anywhere in the text, comments included. "static" must come directly before the
		/// return type, so "public static void Main(" matches but "static public void Main(" does
		/// not.
		/// </summary>
		public bool SourceFileHasMain()
		{
			System.Text.RegularExpressions.Regex regexMain
				= new System.Text.RegularExpressions.Regex(@"static\s+(int|Int32|void)\s+Main\s*\(");
			return regexMain.Match(sciEditor.Text).Success;
		}

		/// <summary>
		/// Only the first "//@" line counts. The text after the marker is returned as is, so "//@ a
		/// b" gives " a b". Returns empty when there is none.
		/// </summary>
		public string GetRuntimeArgs()
		{
			string optionRunTime = @"//@";
			foreach (ScintillaNet.Line line in sciEditor.Lines)
			{
				string text = line.Text.Trim();
				if (text.StartsWith(optionRunTime))
				{
					return text.Substring(optionRunTime.Length);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Joins every "//$" line, each with a leading space. For example, "//$/r:x.dll" and
		/// "//$/unsafe" give " /r:x.dll /unsafe".
		/// </summary>
		public string GetCompilerOptions()
		{
			string optionAssembly = @"//$";
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach (ScintillaNet.Line line in sciEditor.Lines)
			{
				string text = line.Text.Trim();
				if (text.StartsWith(optionAssembly))
				{
					sb.Append(@" ");
					sb.Append(text.Substring(optionAssembly.Length));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Lower-casing makes the test case-insensitive. Any text may sit between "//&amp;" and
		/// "runinownwindow". Settings other than RunInOwnWindow keep their defaults.
		/// </summary>
		public FileSettings GetFileSettings()
		{
			FileSettings fs = new FileSettings();
			foreach (ScintillaNet.Line line in sciEditor.Lines)
			{
				string text = line.Text.Trim().ToLower();
				if (text.StartsWith("//&") && text.EndsWith("runinownwindow"))
				{
					fs.RunInOwnWindow = true;
				}
			}
			return fs;
		}

		private void sciEditor_KeyUp(object sender, KeyEventArgs e)
		{
			UpdateCursorPosition();
		}

		private void sciEditor_MouseClick(object sender, MouseEventArgs e)
		{
			UpdateCursorPosition();
		}

		/// <summary>
		/// Clears the position display while the editor doesn't have focus.
		/// </summary>
		private void sciEditor_Leave(object sender, EventArgs e)
		{
			mainForm.CursorPosition = "";
		}

		private void sciEditor_Enter(object sender, EventArgs e)
		{
			UpdateCursorPosition();
		}

		/// <summary>
		/// Keeps at most one trailing "*", however often Modified toggles.
		/// </summary>
		private void sciEditor_ModifiedChanged(object sender, EventArgs e)
		{
			if (sciEditor.Modified)
			{
				if (!TabText.EndsWith("*"))
				{
					TabText += "*";
				}
			}
			else
			{
				if (TabText.EndsWith("*"))
				{
					TabText = TabText.Substring(0, TabText.Length - 1);
				}
			}
		}

		/// <summary>
		/// Each tab can have its own whitespace mode, so the menu check is refreshed from this tab
		/// whenever it is activated.
		/// </summary>
		private void EditorForm_Activated(object sender, EventArgs e)
		{
			mainForm.viewWhiteSpaceToolStripMenuItem.Checked
				= (sciEditor.WhiteSpace.Mode == ScintillaNet.WhiteSpaceMode.VisibleAlways);
		}

		/// <summary>
		/// The title in the prompt has the "*" removed. Answering No cancels the close. An
		/// unmodified tab closes without asking.
		/// </summary>
		private void EditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (sciEditor.Modified)
			{
				string title = TabText.TrimEnd(new char[] { '*' });
				DialogResult dr = MessageBox.Show(string.Format("{0} has unsaved changes. Close without saving?", title),
					"Unsaved Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				e.Cancel = dr == DialogResult.No;
			}
		}
	}
}
