using System;
using System.Configuration;

namespace QuickSharp
{
	public enum SqlProviderType
	{
		MSSql,
		SQLite,
		MySql
	}

	/// <summary>
	/// The program's settings, read from the appSettings section of its App.config. The
	/// directories may name environment variables, such as %HOME%.
	/// </summary>
	public class AppSettings
	{
		public static string FileDialogFilter = ConfigurationManager.AppSettings["FileDialogFilter"];

		public static string QuickSharpHomeDirectory = Environment.ExpandEnvironmentVariables(
			ConfigurationManager.AppSettings["QuickSharpHomeDirectory"]);

		public static string CodeAssistCacheDirectory = Environment.ExpandEnvironmentVariables(
			ConfigurationManager.AppSettings["CodeAssistCacheDirectory"]);

		public static SqlProviderType SqlProvider = (SqlProviderType)Enum.Parse(typeof(SqlProviderType),
			ConfigurationManager.AppSettings["SqlProvider"]);

		public static string SqlConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
	}
}
