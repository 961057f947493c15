/*
 * Lets the user try a regular expression against the active editor's text and turn it into C#
 * code. The constructor takes the editor and a list of earlier patterns. Match compiles the
 * trimmed pattern and fills the tree with a summary node, one node per match labelled with its
 * line from LineFromPosition, and one child per group. Copy Code compiles the same pattern again
 * and builds a snippet from the groups of the first match. RegExHistory hands the combo's items
 * back, so the caller can keep them for the next time the form is opened.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QuickSharp
{
	/// <summary>
	/// Runs a pattern against the active editor's text, lists the matches and their groups in a
	/// tree, and can copy a C# loop for the pattern to the clipboard.
	/// </summary>
	public class RegExForm : Form
	{
		private IContainer components;

		private Button matchButton;

		private Label label1;

		private TreeView treeView;

		private Button copyCodeButton;

		private ImageList imageList;
		
		private ComboBox regexComboBox;

		private Button closeButton;

		/// <summary>
		/// Fixed at construction; both buttons read this editor's text when they are clicked, so
		/// edits made while the form is open are used.
		/// </summary>
		private EditorForm activeDocument;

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
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RegExForm));
			matchButton = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			treeView = new System.Windows.Forms.TreeView();
			imageList = new System.Windows.Forms.ImageList(components);
			copyCodeButton = new System.Windows.Forms.Button();
			regexComboBox = new System.Windows.Forms.ComboBox();
			closeButton = new System.Windows.Forms.Button();
			SuspendLayout();
			matchButton.Location = new System.Drawing.Point(12, 51);
			matchButton.Name = "matchButton";
			matchButton.Size = new System.Drawing.Size(75, 23);
			matchButton.TabIndex = 1;
			matchButton.Text = "&Match";
			matchButton.UseVisualStyleBackColor = true;
			matchButton.Click += new EventHandler(matchButton_Click);

			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(9, 9);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(98, 13);
			label1.TabIndex = 4;
			label1.Text = "&Regular Expression";

			treeView.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
			treeView.Font = new System.Drawing.Font("Courier New", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			treeView.ImageIndex = 0;
			treeView.ImageList = imageList;
			treeView.Location = new System.Drawing.Point(12, 80);
			treeView.Name = "treeView";
			treeView.SelectedImageIndex = 0;
			treeView.Size = new System.Drawing.Size(393, 249);
			treeView.TabIndex = 4;

			imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
			imageList.TransparentColor = System.Drawing.Color.Fuchsia;
			imageList.Images.SetKeyName(0, "RegExSearch.bmp");
			imageList.Images.SetKeyName(1, "RegExMatch.bmp");
			imageList.Images.SetKeyName(2, "RightArrow2.bmp");

			copyCodeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			copyCodeButton.Location = new System.Drawing.Point(192, 51);
			copyCodeButton.Name = "copyCodeButton";
			copyCodeButton.Size = new System.Drawing.Size(132, 23);
			copyCodeButton.TabIndex = 2;
			copyCodeButton.Text = "&Copy Code to Clipboard";
			copyCodeButton.UseVisualStyleBackColor = true;
			copyCodeButton.Click += new EventHandler(copyCodeButton_Click);

			regexComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			regexComboBox.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			regexComboBox.FormattingEnabled = true;
			regexComboBox.Location = new System.Drawing.Point(12, 25);
			regexComboBox.Name = "regexComboBox";
			regexComboBox.Size = new System.Drawing.Size(393, 22);
			regexComboBox.TabIndex = 0;

			closeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			closeButton.DialogResult = DialogResult.Cancel;
			closeButton.Location = new System.Drawing.Point(330, 51);
			closeButton.Name = "closeButton";
			closeButton.Size = new System.Drawing.Size(75, 23);
			closeButton.TabIndex = 3;
			closeButton.Text = "Close";
			closeButton.UseVisualStyleBackColor = true;

			AcceptButton = matchButton;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = closeButton;
			ClientSize = new System.Drawing.Size(417, 341);
			Controls.Add(closeButton);
			Controls.Add(regexComboBox);
			Controls.Add(copyCodeButton);
			Controls.Add(treeView);
			Controls.Add(label1);
			Controls.Add(matchButton);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RegExForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Regular Expression Helper";
			ResumeLayout(false);
			PerformLayout();
		}

		public RegExForm(EditorForm activeDocument, StringCollection regexHistory)
		{
			InitializeComponent();
			this.activeDocument = activeDocument;
			foreach (string regex in regexHistory)
			{
				// Added in the incoming order, as RegExHistory reads the items from top to bottom.
				regexComboBox.Items.Add(regex);
			}
		}

		/// <summary>
		/// Builds a new collection on each read, so changing the result does not touch the combo.
		/// Patterns added by Match come first, because they are inserted at index 0.
		/// </summary>
		public StringCollection RegExHistory
		{
			get
			{
				StringCollection regexHistory = new StringCollection();
				foreach (string regex in regexComboBox.Items)
				{
					regexHistory.Add(regex);
				}
				return regexHistory;
			}
		}

		private void matchButton_Click(object sender, System.EventArgs e)
		{
			// The untrimmed text enters the history before any checks, so an empty or invalid
			// pattern is recorded too.
			if (regexComboBox.Items.IndexOf(regexComboBox.Text) == -1)
			{
				// A new pattern goes to the top; a pattern already listed keeps its place, since
				// only an exact match counts as a duplicate.
				regexComboBox.Items.Insert(0, regexComboBox.Text);
			}

			string target = activeDocument.sciEditor.Text;
			// Returning here, before the tree is cleared, leaves the previous results on show.
			if (target == string.Empty)
			{
				return;
			}

			string regex = regexComboBox.Text.Trim();
			if (regex == string.Empty)
			{
				return;
			}

			// Cleared before the pattern is compiled, so an invalid pattern leaves the tree empty
			// behind the error box.
			treeView.Nodes.Clear();
			Regex re = null;
			try
			{
				re = new Regex(regex);
				MatchCollection matches = re.Matches(target);
				string text = string.Format("{0} match{1}",
					matches.Count, (matches.Count == 1 ? "" : "es"));
				if (matches.Count > 0)
				{
					// The group count includes group 0, the whole match, so it is always at least
					// 1.
					text += string.Format(" ({0} group{1})",
						matches[0].Groups.Count, (matches[0].Groups.Count == 1 ? "" : "s"));
				}

				TreeNode tnMatchResult = new TreeNode(text);
				tnMatchResult.ImageIndex = 0;
				tnMatchResult.SelectedImageIndex = 0;
				treeView.Nodes.Add(tnMatchResult);

				foreach (Match match in matches)
				{
					// Each match scans the lines again from the top, so the cost grows with both
					// the match count and the line count.
					text = string.Format("Line {0}: [{1}]",
						LineFromPosition(match.Index), match.Value);
					TreeNode tnMatch = new TreeNode(text);
					tnMatch.ImageIndex = 1;
					tnMatch.SelectedImageIndex = 1;
					int i = 0;
					foreach (Group group in match.Groups)
					{
						// The index is zero-padded to two digits, e.g. 3 shows as "03".
						text = string.Format("{0,2:00} ({1}): [{2}]",
							i, re.GroupNameFromNumber(i), group.Value);
						TreeNode tnGroup = new TreeNode(text);
						tnGroup.ImageIndex = 2;
						tnGroup.SelectedImageIndex = 2;
						tnMatch.Nodes.Add(tnGroup);
						i++;
					}
					tnMatchResult.Nodes.Add(tnMatch);
				}

				// Only the summary node is expanded; the per-match nodes stay collapsed until
				// opened.
				tnMatchResult.Expand();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Regular Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void copyCodeButton_Click(object sender, EventArgs e)
		{
			string target = activeDocument.sciEditor.Text;
			if (target == string.Empty)
			{
				return;
			}

			string regex = regexComboBox.Text.Trim();
			if (regex == string.Empty)
			{
				return;
			}

			// The clipboard is cleared first, so a failed pattern or no matches leaves it empty.
			Clipboard.Clear();
			StringBuilder sb = new StringBuilder();

			Regex re = null;
			try
			{
				re = new Regex(regex);
				MatchCollection matches = re.Matches(target);
				if (matches.Count == 0)
				{
					MessageBox.Show("Unable to generate code:" +
						"\r\n" + "No matches for regular expression.",
						"Regular Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				sb.Append(string.Format(@"Regex re = new Regex(@""{0}"");" + "\r\n", regex));
				sb.Append(@"MatchCollection mc = re.Matches(TARGET);" + "\r\n");
				sb.Append(@"foreach (Match m in mc)" + "\r\n" + "{" + "\r\n");

				// Variables are generated from the first match's groups, since every match of one
				// pattern has the same group count. Group names become suffixes: unnamed groups
				// give match0, match1.
				Match match = matches[0];
				int i = 0;
				foreach (Group group in match.Groups)
				{
					sb.Append(string.Format(
						@"    string match{0} = m.Groups[{1}].Value;" + "\r\n",
						re.GroupNameFromNumber(i), i));
					i++;
				}

				sb.Append("}" + "\r\n");

				string text = sb.ToString();
				if (! string.IsNullOrEmpty(text))
				{
					Clipboard.SetText(text);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Regular Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Returns the 1-based line containing pos. A position beyond every line yields the line
		/// count plus 1.
		/// </summary>
		private int LineFromPosition(int pos)
		{
			int lineNumber = 1;
			foreach (ScintillaNet.Line line in activeDocument.sciEditor.Lines)
			{
				// Both ends are inclusive. If one line's EndPosition equals the next line's
				// StartPosition, the earlier line is found first and returned.
				if (pos >= line.StartPosition && pos <= line.EndPosition)
				{
					return lineNumber;
				}
				lineNumber++;
			}
			return lineNumber;
		}
	}
}
