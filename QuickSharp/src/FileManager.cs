/*
 * Wraps file-system actions for the editor and its workspace: saving and loading raw bytes,
 * renaming a file or folder in place, making a numbered copy of a workspace file, copying an item
 * from the QuickSharp home directory into the current directory, and deleting through the Windows
 * shell so the item can be restored. Most methods show an error message box instead of throwing,
 * but an exception from the final copy in CopyItemToWorkspace is not caught. The methods share no
 * state. Workspace paths are built from Directory.GetCurrentDirectory, so they depend on the
 * current directory at the moment of the call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QuickSharp
{
    internal class FileManager
    {
        /// <summary>
        /// Values handed to SHFileOperation in DeleteWithUndo: the delete operation code and two
        /// flags that are OR-ed into fFlags (64 | 16 = 80).
        /// </summary>
        const int FO_DELETE = 3;
        const int FOF_ALLOWUNDO = 64;
        const int FOF_NOCONFIRMATION = 16;

        /// <summary>
        /// Managed mirror of the shell's file-operation structure. Fields keep their declaration
        /// order because the shell reads them by position, and strings use the platform's default
        /// character set to match the Auto entry point.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        internal struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            /// <summary>
            /// pFrom is read as a list of paths, each ended by a null, with an extra null closing
            /// the list, which is why DeleteWithUndo appends two.
            /// </summary>
            public string pFrom;
            public string pTo;
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        /// <summary>
        /// Returns zero on success, and DeleteWithUndo treats any other value as failure.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

        /// <summary>
        /// Save the given data to the file specified
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="rawText"></param>
        public static bool WriteFile(string filePath, byte[] rawText)
        {
            FileStream fileStream = null;
            BinaryWriter fileWriter = null;

            try
            {
                // File.Create truncates an existing file, so the old contents are gone even if the
                // write below then fails.
                fileStream = File.Create(filePath);
                fileWriter = new BinaryWriter(fileStream);

                // The count is Length - 1, so the last byte of rawText is not written: for a
                // 10-byte array, bytes 0 to 8 reach the file. An empty array gives a count of -1,
                // which BinaryWriter rejects, so the catch reports it and returns false.
                fileWriter.Write(rawText, 0, rawText.Length - 1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Save:\r\n" + ex.Message, "Save",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // Closing the writer also closes the stream it wraps, and the later Close on the
                // stream then does nothing further.
                if (fileWriter != null) fileWriter.Close();
                if (fileStream != null) fileStream.Close();
            }

            return true;
        }

        /// <summary>
        /// Returns the file's bytes, or null when opening fails after a message has been shown.
        /// </summary>
        public static byte[] ReadFile(string filePath)
        {
            FileStream fileStream = null;
            byte[] bytes = null;
            try
            {
                fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
                bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, (int)fileStream.Length);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Open:\r\n" + ex.Message, "Open",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (fileStream != null) fileStream.Close();
            }

            return bytes;
        }

        /// <summary>
        /// Renames in place: the new path is the old item's directory joined with newName, so
        /// C:\work\a.cs with b.cs becomes C:\work\b.cs. Returns that path, or null when nothing
        /// moved, whether because the path is unchanged or because the move failed.
        /// </summary>
        public static string RenameFile(string oldFilePath, string newName, bool isFolder)
        {
            try
            {
                // TrimEnd keeps a root directory such as C:\ from producing a doubled separator.
                // GetDirectoryName returns null for a root path, so this call then throws into the
                // catch.
                string strippedPath = Path.GetDirectoryName(oldFilePath).TrimEnd(new char[] { '\\' });

                string newPath = string.Format("{0}\\{1}",
                    strippedPath,
                    newName);

                // Ordinal, case-sensitive comparison: renaming a.cs to A.cs counts as a change and
                // goes through the move.
                if (oldFilePath == newPath)
                    return null;

                // isFolder, not the path itself, decides which move API is used.
                if (isFolder)
                {
                    Directory.Move(oldFilePath, newPath);
                }
                else
                {
                    File.Move(oldFilePath, newPath);
                }
                return newPath;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to Rename:\r\n" + ex.Message, "Rename",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Copies a file from the current directory to a free name beside it. If a.cs exists, the
        /// copy is a_1.cs, then a_2.cs, and so on. Each suffix is added to the original base name,
        /// so names never grow to a_1_2.cs.
        /// </summary>
        public static void CloneFileInWorkspace(string filename)
        {
            string sourceFilePath = string.Format("{0}\\{1}",
                    Directory.GetCurrentDirectory(),
                    filename);

            int i = 1;
            string basename = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);
            // File.Exists with a bare name checks the current directory, the same folder the copy
            // goes to.
            while (File.Exists(filename))
            {
                filename = basename + "_" + i++ + extension;
            }

            string destFilePath = string.Format("{0}\\{1}",
                    Directory.GetCurrentDirectory(),
                    filename);

            try
            {
                File.Copy(sourceFilePath, destFilePath);
            }
            catch
            {
                // Any copy failure is reported with the chosen target name, and the exception's
                // own text is dropped.
                MessageBox.Show("Unable to copy:\r\n" + filename, "Workspace",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Brings a file from the QuickSharp home directory into the workspace under the same name.
        /// </summary>
        public static void CopyItemToWorkspace(string filename)
        {
            string sourceFilePath = string.Format("{0}\\{1}",
                    AppSettings.QuickSharpHomeDirectory,
                    filename);

            string destFilePath = string.Format("{0}\\{1}",
                    Directory.GetCurrentDirectory(),
                    filename);


            if (!File.Exists(sourceFilePath))
            {
                MessageBox.Show("Unable to copy:\r\n" + filename, "Workspace",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // An existing workspace copy is kept unchanged, and no message is shown.
            if (File.Exists(destFilePath))
            {
                return;
            }

            // Exceptions from this copy are not caught here and reach the caller.
            File.Copy(sourceFilePath, destFilePath);
        }
        
        /// <summary>
        /// Passes the item to the shell's delete operation with undo allowed and no confirmation
        /// prompt. hwnd is left zero, so no owner window is given.
        /// </summary>
        public static void DeleteWithUndo(string filePath)
        {
            SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT();
            FileOp.wFunc = FO_DELETE;
            // The two appended nulls end the single-entry path list that pFrom holds.
            FileOp.pFrom = filePath + '\0' + '\0';
            FileOp.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION;
            int ret = SHFileOperation(ref FileOp);
            if (ret != 0)
            {
                MessageBox.Show("Unable to Delete", "Delete",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }  
    }
}
