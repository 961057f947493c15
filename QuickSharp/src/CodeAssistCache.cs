/*
 * Keeps copies of the DLLs in the process's current directory inside the code-assist cache
 * directory, and adds each copy's path, prefixed with "@", to a caller's assembly list. A single
 * shared instance maps each source DLL's full path to a CodeAssistCacheItem. A DLL is copied again
 * only when its last-write time is later than the one recorded at its previous copy.
 * DumpTheCodeAssistCache writes that map out as text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace QuickSharp
{
	public class CodeAssistCache
	{
		private static CodeAssistCache instance;

		private CodeAssistCache()
		{
		}

		private Dictionary<string, CodeAssistCacheItem> items
			= new Dictionary<string, CodeAssistCacheItem>();

		public static CodeAssistCache GetInstance()
		{
			if (instance == null)
			{
				instance = new CodeAssistCache();
			}
			return instance;
		}

		/// <summary>
		/// Every copy made during one call shares one fresh GUID prefix, so a changed DLL gets a
		/// new name rather than clashing with its older copy. A DLL whose timestamp has not changed
		/// is still added, using its earlier cache path. Any exception ends the scan silently, and
		/// the entries already added stay in the list.
		/// </summary>
		public void UpdateAssemblyListFromCache(StringCollection assemblyList)
		{
			string cacheId = Guid.NewGuid().ToString();
			string cacheDirectory = AppSettings.CodeAssistCacheDirectory;
			try
			{
				Directory.CreateDirectory(cacheDirectory);

				string dir = Directory.GetCurrentDirectory();
				string[] files = Directory.GetFiles(dir, "*.dll");

				foreach (string file in files)
				{
					CodeAssistCacheItem item = null;
					if (items.ContainsKey(file))
					{
						item = items[file];
						if (File.GetLastWriteTime(file) > item.DateTime)
						{
							item = CreateNewCacheItem(file, cacheId);
							items[file] = item;
							if (!CopyToCache(file, item.CachePath))
							{
								// A failed copy leaves this DLL out of the list returned by this
								// call, and drops its entry so that the next call copies it again.
								items.Remove(file);
								item = null;
							}
						}
					}
					else
					{
						item = CreateNewCacheItem(file, cacheId);
						items.Add(file, item);
						if (!CopyToCache(file, item.CachePath))
						{
							items.Remove(file);
							item = null;
						}
					}

					if (item != null)
					{
						assemblyList.Add("@" + item.CachePath);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The write time is read here, before the copy, and later compared with the file's current
		/// write time. For example, "C:\proj\Foo.dll" with id G becomes "&lt;cache
		/// dir&gt;\G_Foo.dll".
		/// </summary>
		private CodeAssistCacheItem CreateNewCacheItem(string path, string cacheId)
		{
			CodeAssistCacheItem cacheItem = new CodeAssistCacheItem();
			cacheItem.DateTime = File.GetLastWriteTime(path);
			cacheItem.CacheId = cacheId;
			cacheItem.CachePath = Path.Combine(AppSettings.CodeAssistCacheDirectory,
				string.Format("{0}_{1}", cacheId, Path.GetFileName(path)));
			return cacheItem;
		}

		/// <summary>
		/// File.Copy is called without overwrite, so an existing destination makes it fail, and any
		/// failure returns false.
		/// </summary>
		private bool CopyToCache(string src, string dest)
		{
			try
			{
				File.Copy(src, dest);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Overwrites cache.txt with four lines per entry: source path, cache path, timestamp and a
		/// blank line. Does nothing if the cache directory was never created.
		/// </summary>
		public void DumpTheCodeAssistCache()
		{
			if (!Directory.Exists(AppSettings.CodeAssistCacheDirectory))
			{
				return;
			}

			StreamWriter sw = null;
			try
			{
				sw = new StreamWriter(Path.Combine(AppSettings.CodeAssistCacheDirectory, "cache.txt"));
				foreach (string key in items.Keys)
				{
					CodeAssistCacheItem item = items[key];
					sw.WriteLine("--- Assembly: {0}", key);
					sw.WriteLine(item.CachePath);
					sw.WriteLine(item.DateTime.ToString());
					sw.WriteLine();
				}
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}
		}
	}
}
