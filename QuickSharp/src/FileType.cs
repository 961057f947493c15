/*
 * Sorts a file extension into four integer codes: an icon, an open mode, a run mode and a
 * syntax-highlighting mode. Each code comes from searching a per-category table of pipe-terminated
 * extensions. A table entry's array index is the code, so each table's order must match that
 * category's constants. The constructor normalises the extension once and passes it to all four
 * lookups.
 */
using System;

namespace QuickSharp {
    public class FileType {
        public const int IconUnknown = 0;
        public const int IconFolder = 1;
        public const int IconExe = 2;
        public const int IconDll = 3;
        public const int IconPdb = 4;
        public const int IconCs = 5;
        public const int IconText = 6;
        public const int IconHtml = 7;
        public const int IconXml = 8;
        public const int IconGraphic = 9;
        public const int IconSql = 10;
        public const int IconSqlite = 11;
        public const int OpenAsText = 0;
        public const int OpenAsFolder = 1;
        public const int OpenAsBinary = 2;
        public const int OpenAsGraphic = 3;
        public const int OpenAsSqlite = 4;
        public const int OpenAsNone = 5;
        public const int RunAsNone = 0;
        public const int RunAsExe = 1;
        public const int RunAsWeb = 2;
        public const int RunAsSql = 3;
        public const int SyntaxText = 0;
        public const int SyntaxCs = 1;
        public const int SyntaxHtml = 2;
        public const int SyntaxXml = 3;
        public const int SyntaxSql = 4;
        /// <summary>
        /// In each entry, every extension is followed by "|". The entry's position equals the
        /// matching Icon constant, so inserting or reordering entries shifts every later code.
        /// </summary>
        public static string[] IconCodeExtensions = new string[] { "|", "|", ".exe|", ".dll|", ".pdb|", ".cs|", ".txt|.il|.css|.js|", ".htm|.html|.aspx|.ascx|.master|.ashx|", ".xml|.xslt|.config|", ".png|.bmp|.gif|.jpg|.jpeg|.ico|", ".sql|", ".sqlite|" };
        public static string[] OpenAsCodeExtensions = new string[] { "|", "|", ".exe|.dll|", ".png|.bmp|.gif|.jpg|.jpeg|.ico|", ".sqlite|", ".pdb|" };
        public static string[] RunAsCodeExtensions = new string[] { "|", ".exe|", ".htm|.html|.aspx|.ashx|", ".sql|" };
        public static string[] SyntaxCodeExtensions = new string[] { "|", ".cs|.ashx|", ".htm|.html|.aspx|.ascx|.master|", ".xml|.xslt|.config|", ".sql|" };
        public int IconCode;
        public int OpenAsCode;
        public int RunAsCode;
        public int SyntaxCode;
        public FileType(string extension) {
            // Lowercasing lets ".HTML" match, and the trailing pipe keeps ".htm" from matching
            // inside ".html". For ".HTML" the key is ".html|", giving icon 7, open 0 by fallback,
            // run 2 and syntax 2. An empty extension becomes "|", which matches only entry 0.
            string extPipe = extension.ToLower() + "|";
            IconCode = GetIconCode(extPipe);
            OpenAsCode = GetOpenAsCode(extPipe);
            RunAsCode = GetRunAsCode(extPipe);
            SyntaxCode = GetSyntaxCode(extPipe);
        }
        /// <summary>
        /// Returns the index of the first entry that contains ext as a substring, so earlier
        /// entries win. If nothing matches, it falls back to IconUnknown.
        /// </summary>
        public int GetIconCode(string ext) {
            for (int i = 0; i < IconCodeExtensions.Length; i++) {
                if (IconCodeExtensions[i].IndexOf(ext) != -1) {
                    return i;
                }
            }
            return IconUnknown;
        }
        /// <summary>
        /// Extensions not listed here, such as ".cs", open as text by default.
        /// </summary>
        public int GetOpenAsCode(string ext) {
            for (int i = 0; i < OpenAsCodeExtensions.Length; i++) {
                if (OpenAsCodeExtensions[i].IndexOf(ext) != -1) {
                    return i;
                }
            }
            return OpenAsText;
        }
        public int GetRunAsCode(string ext) {
            for (int i = 0; i < RunAsCodeExtensions.Length; i++) {
                if (RunAsCodeExtensions[i].IndexOf(ext) != -1) {
                    return i;
                }
            }
            return RunAsNone;
        }
        public int GetSyntaxCode(string ext) {
            for (int i = 0; i < SyntaxCodeExtensions.Length; i++) {
                if (SyntaxCodeExtensions[i].IndexOf(ext) != -1) {
                    return i;
                }
            }
            return SyntaxText;
        }
    }
}
