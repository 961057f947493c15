namespace QuickSharp
{
	/// <summary>
	/// A registered plugin and the name it gives itself.
	/// </summary>
	public class Plugin
	{
		public string Name;
		public IQuickSharpPlugin Instance;

		public Plugin(IQuickSharpPlugin instance)
		{
			Instance = instance;
			Name = instance.GetName();
		}
	}
}
