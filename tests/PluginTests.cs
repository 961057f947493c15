/*
 * Checks that the Plugins folder yields exactly one demo plugin, whose menu command lists plugin
 * names in a new editor. It also checks dependency order by swapping Recorder plugins into the
 * singleton's shared list for one activation and restoring the list afterwards.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace QuickSharp.Tests
{
	public class PluginTests : ProgramFixture
	{
		[Fact]
		public void SamplePluginListsRegisteredPlugins()
		{
			Assert.Equal(new[] { "QuickSharp Demo Plugin 0.0.1" },
				PluginManager.GetInstance().RegisteredPlugins.ConvertAll(p => p.Name));
			ToolStripItemCollection menus = Form.menuStrip.Items;
			// The Plugins menu sits right before Windows.
			Assert.Equal(menus.IndexOfKey("windowsMenu") - 1, menus.IndexOf(Menu("Plugins")));

			Menu("Plugins", "List Plugins").PerformClick();
			Assert.Equal("Plugins.txt*", Form.ActiveDocument.TabText);
			Assert.Equal("QuickSharp Demo Plugin 0.0.1\r\n", Form.ActiveDocument.sciEditor.Text);
		}

		/// <summary>
		/// Each Recorder appends its name when activated, which makes the activation order visible.
		/// </summary>
		private class Recorder : IQuickSharpPlugin
		{
			private string name;
			private List<string> dependencies;
			private List<string> activated;

			public Recorder(string name, List<string> activated, params string[] dependencies)
			{
				this.name = name;
				this.activated = activated;
				this.dependencies = new List<string>(dependencies);
			}

			public string GetName() { return name; }
			public string GetDescription() { return name; }
			public List<string> GetDependencies() { return dependencies; }
			public void Activate(MainForm mainForm) { activated.Add(name); }
		}

		[Fact]
		public void DependenciesActivateFirstAndOnce()
		{
			List<string> activated = new List<string>();
			List<Plugin> registered = PluginManager.GetInstance().RegisteredPlugins;
			List<Plugin> saved = new List<Plugin>(registered);
			registered.Clear();
			// "missing" is not registered, so activation skips it.
			registered.Add(new Plugin(new Recorder("top", activated, "middle", "missing")));
			registered.Add(new Plugin(new Recorder("middle", activated, "base")));
			registered.Add(new Plugin(new Recorder("base", activated)));
			try
			{
				PluginManager.GetInstance().ActivatePlugins(Form);
			}
			finally
			{
				// The singleton lives for the whole process, so the saved plugins are put back
				// even if activation throws.
				registered.Clear();
				registered.AddRange(saved);
			}
			// "base" is reached both through "middle" and from its own place in the list, yet it
			// is recorded only once and first.
			Assert.Equal(new[] { "base", "middle", "top" }, activated);
		}
	}
}
