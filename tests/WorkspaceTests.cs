/*
 * Tests of the workspace list that create files on disk, refresh the view and then act through the
 * list or the manager classes, checking both the disk and Listed. Refresh makes directly written
 * files visible by calling UpdateView on the list's parent WorkspaceForm. ContextMenu clicks
 * context menu entries by text prefix. The tests cover renaming by label edit, cloning, deleting
 * to the trash, copying from the home directory and the code assist cache.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace QuickSharp.Tests
{
	public class WorkspaceTests : ProgramFixture
	{
		private void Refresh()
		{
			((WorkspaceForm)WorkspaceList.Parent).UpdateView();
		}

		/// <summary>
		/// Ampersands are stripped so access-key markers don't affect matching; every item whose
		/// text starts with the prefix is clicked.
		/// </summary>
		private void ContextMenu(string item)
		{
			foreach (ToolStripItem each in WorkspaceList.ContextMenuStrip.Items)
			{
				if (each.Text.Replace("&", "").StartsWith(item))
				{
					each.PerformClick();
				}
			}
		}

		[Fact]
		public void RenameFileAndFolder()
		{
			File.WriteAllText(Workspaced("a.txt"), "a");
			Directory.CreateDirectory(Workspaced("d"));
			Refresh();

			// Indexes come from Listed at call time; the expected order shows the folder listed
			// ahead of the file.
			Raise(WorkspaceList, "OnAfterLabelEdit", new LabelEditEventArgs(Array.IndexOf(Listed, "a.txt"), "b.txt"));
			Raise(WorkspaceList, "OnAfterLabelEdit", new LabelEditEventArgs(Array.IndexOf(Listed, "d"), "e"));
			Assert.Equal(new[] { "e", "b.txt" }, Listed);
			Assert.Equal("a", File.ReadAllText(Workspaced("b.txt")));
		}

		[Fact]
		public void CloneTakesTheFirstFreeName()
		{
			File.WriteAllText(Workspaced("a.txt"), "a");
			File.WriteAllText(Workspaced("a_1.txt"), "other");
			Refresh();

			Select("a.txt");
			ContextMenu("Clone");
			// Since a_1.txt is taken, the clone goes to a_2.txt.
			Assert.Equal("a", File.ReadAllText(Workspaced("a_2.txt")));
			Assert.Contains("a_2.txt", Listed);
		}

		[Fact]
		public void DeleteMovesToTheTrash()
		{
			string trash = Workspaced("trash");
			// Pointing XDG_DATA_HOME into the workspace places the trash's files and info folders
			// where the asserts can read them.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", trash);
			File.WriteAllText(Workspaced("gone.txt"), "g");
			Refresh();

			Select("gone.txt");
			ContextMenu("Delete");
			Assert.False(File.Exists(Workspaced("gone.txt")));
			Assert.Equal("g", File.ReadAllText(Path.Combine(trash, "Trash/files/gone.txt")));
			Assert.Contains("Path=" + Workspaced("gone.txt"), File.ReadAllText(Path.Combine(trash, "Trash/info/gone.txt.trashinfo")));
			Assert.DoesNotContain("gone.txt", Listed);
		}

		[Fact]
		public void CopyFromHomeKeepsAnExistingCopy()
		{
			string home = Workspaced("home");
			Directory.CreateDirectory(home);
			File.WriteAllText(Path.Combine(home, "h.cs"), "home");
			AppSettings.QuickSharpHomeDirectory = home;

			FileManager.CopyItemToWorkspace("h.cs");
			Assert.Equal("home", File.ReadAllText(Workspaced("h.cs")));

			File.WriteAllText(Path.Combine(home, "h.cs"), "newer");
			// The second copy leaves the existing workspace file unchanged, so "home" remains.
			FileManager.CopyItemToWorkspace("h.cs");
			Assert.Equal("home", File.ReadAllText(Workspaced("h.cs")));
		}

		[Fact]
		public void CodeAssistCacheCopiesEachNewerDll()
		{
			AppSettings.CodeAssistCacheDirectory = Workspaced("cache");
			File.WriteAllText(Workspaced("lib.dll"), "v1");
			CodeAssistCache cache = CodeAssistCache.GetInstance();

			StringCollection first = new StringCollection();
			cache.UpdateAssemblyListFromCache(first);
			StringCollection again = new StringCollection();
			cache.UpdateAssemblyListFromCache(again);
			Assert.Single(first);
			Assert.Equal(first[0], again[0]);
			// Entries carry one leading character before the path, hence Substring(1); an
			// unchanged dll gives the same entry on the second call.
			Assert.Equal("v1", File.ReadAllText(first[0].Substring(1)));

			File.WriteAllText(Workspaced("lib.dll"), "v2");
			// The timestamp is pushed ahead so the dll is newer than its cached copy, which yields
			// a different cached path.
			File.SetLastWriteTime(Workspaced("lib.dll"), DateTime.Now.AddMinutes(1));
			StringCollection newer = new StringCollection();
			cache.UpdateAssemblyListFromCache(newer);
			Assert.NotEqual(first[0], newer[0]);
			Assert.Equal("v2", File.ReadAllText(newer[0].Substring(1)));

			cache.DumpTheCodeAssistCache();
			// The dump writes each assembly's source path and its cached path on the following
			// line.
			Assert.Contains("--- Assembly: " + Workspaced("lib.dll") + Environment.NewLine + newer[0].Substring(1),
				File.ReadAllText(Workspaced("cache/cache.txt")));
		}
	}
}
