/*
 * Records one cached DLL copy: the GUID of the call that copied it, the copy's path, and the
 * source's write time at that moment.
 */
using System;

namespace QuickSharp
{
	public class CodeAssistCacheItem
	{
		public string CacheId;
		public string CachePath;
		public DateTime DateTime;
	}
}
