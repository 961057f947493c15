using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace QuickSharp
{
	/// <summary>
	/// Process-wide singleton that finds the plugins in the DLLs of the Plugins folder beside the
	/// program, registers them, and activates them once the main window exists.
	/// </summary>
	public class PluginManager
	{
		private static PluginManager instance;

		public List<Plugin> RegisteredPlugins = new List<Plugin>();

		private PluginManager()
		{
			string pluginDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
			if (!Directory.Exists(pluginDirectory))
			{
				return;
			}

			foreach (string file in Directory.GetFiles(pluginDirectory, "*.dll"))
			{
				foreach (Type type in Assembly.LoadFrom(file).GetTypes())
				{
					if (type.IsClass && !type.IsAbstract && typeof(IQuickSharpPlugin).IsAssignableFrom(type))
					{
						RegisteredPlugins.Add(new Plugin((IQuickSharpPlugin)Activator.CreateInstance(type)));
					}
				}
			}
		}

		public static PluginManager GetInstance()
		{
			if (instance == null)
			{
				instance = new PluginManager();
			}
			return instance;
		}

		/// <summary>
		/// Activates every registered plugin once, each after the plugins it names as
		/// dependencies.
		/// </summary>
		public void ActivatePlugins(MainForm mainForm)
		{
			List<Plugin> activated = new List<Plugin>();
			foreach (Plugin plugin in RegisteredPlugins)
			{
				Activate(plugin, mainForm, activated);
			}
		}

		private void Activate(Plugin plugin, MainForm mainForm, List<Plugin> activated)
		{
			if (activated.Contains(plugin))
			{
				return;
			}
			activated.Add(plugin);

			foreach (string name in plugin.Instance.GetDependencies())
			{
				Plugin dependency = RegisteredPlugins.Find(delegate(Plugin p) { return p.Name == name; });
				if (dependency != null)
				{
					Activate(dependency, mainForm, activated);
				}
			}
			plugin.Instance.Activate(mainForm);
		}
	}
}
