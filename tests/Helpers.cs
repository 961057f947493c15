using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickSharp.Tests
{
	/// <summary>
	/// A fresh workspace directory, made current, and the main window started in it.
	/// </summary>
	public class ProgramFixture : IDisposable
	{
		protected string Dir = Path.Combine(Path.GetTempPath(), "qs-" + Guid.NewGuid().ToString("N"));
		protected MainForm Form;

		public ProgramFixture()
		{
			Directory.CreateDirectory(Dir);
			Directory.SetCurrentDirectory(Dir);
			Form = new MainForm();
			Form.Show();
		}

		public void Dispose()
		{
			Form.Dispose();
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(Dir, true);
		}

		protected string Workspaced(string name)
		{
			return Path.Combine(Dir, name);
		}

		/// <summary>
		/// The menu item reached through the given texts, as the user reads them.
		/// </summary>
		protected ToolStripMenuItem Menu(params string[] texts)
		{
			ToolStripItemCollection items = Form.menuStrip.Items;
			ToolStripMenuItem item = null;
			foreach (string text in texts)
			{
				item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
				items = item.DropDownItems;
			}
			return item;
		}

		protected T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		protected ListView WorkspaceList
		{
			get { return Find<ListView>(Form, "listView"); }
		}

		protected string[] Listed
		{
			get { return WorkspaceList.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }
		}

		protected void Select(string name)
		{
			WorkspaceList.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
		}

		/// <summary>
		/// Raises a control's event as the user's action would, through its On... method.
		/// </summary>
		protected static void Raise(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null,
				new[] { e.GetType() }, null).Invoke(control, new object[] { e });
			Application.DoEvents();
		}
	}
}
