using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;

using QuickSharp;

namespace TestPlugin
{
	public class TestPlugin : IQuickSharpPlugin
	{
		MainForm mainForm;
		
		/// <summary>
		/// Returns the name of the plugin
		/// </summary>
		public string GetName() {
			return "QuickSharp Demo Plugin 0.0.1";
		}
		
		/// <summary>
		/// Returns the plugin description
		/// </summary>
		public string GetDescription() {
			return "QuickSharp Demo Plugin\r\nCopyright (C) 2009 Alex Sample";
		}
		
		/// <summary>
		/// Returns a list of plugin names that this plugin is dependant on.
		/// </summary>
		public List<string> GetDependencies() {
			return new List<string>();
		}
		
		/// <summary>
		/// Called when the plugin is initialised.
		/// </summary>
		public void Activate(MainForm mainForm) {
			this.mainForm = mainForm;
			InitPlugin();
		}
		
		/// <summary>
		/// User actions etc are setup here.  Let's add a new
		/// menu called 'Plugins', with an item that will list all the
		/// registered plugins.
		/// </summary>
		private void InitPlugin() {
			ToolStripMenuItem pluginsMenu = new ToolStripMenuItem();
			pluginsMenu.Text = "Plugins";
			
			ToolStripMenuItem listPluginsMenuItem = new ToolStripMenuItem();
			listPluginsMenuItem.Text = "List Plugins";
			listPluginsMenuItem.Click += new System.EventHandler(listPluginsMenuItem_Click);
			
			// The new menu is inserted at the index of "windowsMenu", which pushes that menu one
			// place right so "Plugins" sits just before it.
			int indx = mainForm.menuStrip.Items.IndexOfKey("windowsMenu");
			// If no "windowsMenu" item exists, the plugin adds no menu at all and the click
			// handler is never attached to anything visible.
			if (indx == -1) return;
			mainForm.menuStrip.Items.Insert(indx, pluginsMenu);
			pluginsMenu.DropDownItems.Add(listPluginsMenuItem);
		}
		
		/// <summary>
		/// The List Plugins menu item has been clicked.
		/// Get a list of the plugins and write their names into a new editor
		/// </summary>
		void listPluginsMenuItem_Click(object sender, EventArgs e)
		{
			mainForm.Refresh();
			mainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			mainForm.CreateEditor("Plugins.txt", FileType.SyntaxText);
			StringBuilder sb = new StringBuilder();
			PluginManager pluginManager = PluginManager.GetInstance();
			List<Plugin> pluginList = pluginManager.RegisteredPlugins;
			foreach (Plugin plugin in pluginList) {
				sb.Append(plugin.Name);
				// Each name ends with CRLF, so a non-empty list leaves a trailing blank line and
				// an empty list gives empty text.
				sb.Append("\r\n");
			}
			// The text goes to whatever document is active after CreateEditor, so the new editor
			// has to become the active document first.
			mainForm.ActiveDocument.sciEditor.Text = sb.ToString();
			mainForm.Cursor = System.Windows.Forms.Cursors.Default;
		}
	}
}
