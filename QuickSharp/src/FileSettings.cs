namespace QuickSharp
{
	/// <summary>
	/// Per-file settings read from a source file's "//&amp;" directives.
	/// </summary>
	public class FileSettings
	{
		public bool RunInOwnWindow;
	}
}
