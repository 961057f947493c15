using System.Collections.Generic;

namespace QuickSharp
{
	/// <summary>
	/// Implemented by each plugin class in a DLL of the Plugins folder.
	/// </summary>
	public interface IQuickSharpPlugin
	{
		string GetName();

		string GetDescription();

		/// <summary>
		/// Names of the plugins that must be activated before this one.
		/// </summary>
		List<string> GetDependencies();

		void Activate(MainForm mainForm);
	}
}
