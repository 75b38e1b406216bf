/*
 * Logging helper that always writes each message to the debug output. While IsWriteOnTxt is true,
 * it also appends the message with a bracketed local timestamp to a text file in the application's
 * isolated storage. CreateLoggerTxt has to create the file first, because WriteLine only appends
 * to an existing file and otherwise writes nothing to storage. Both methods open and dispose the
 * user store on every call, so no storage handle is kept between calls.
 */
using System;
using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// 内部快捷Logger
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// 是否将log写入本地txt文件
        /// </summary>
        public static bool IsWriteOnTxt = true;
        /// <summary>
        /// Path inside the application's isolated store, under its Shared folder, used both to
        /// create the file and to append to it.
        /// </summary>
        public static readonly string LOG_TXT_FILE = "Shared\\melnolio_log.txt";

        public static void CreateLoggerTxt()
        {
            // An IsolatedStorageException during creation is swallowed, and WriteLine then finds
            // no file and writes only to the debug output.
            try
            {
                using (IsolatedStorageFile storeFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The file is created empty only when it is absent, so calling this again
                    // keeps earlier log lines.
                    if (!storeFile.FileExists(LOG_TXT_FILE))
                    {
                        using (IsolatedStorageFileStream file = storeFile.CreateFile(LOG_TXT_FILE))
                        {
                            file.Close();
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        public static void WriteLine(string message)
        {
            Debug.WriteLine(message);
             
            try
            {
                if (IsWriteOnTxt)
                {
                    using (IsolatedStorageFile storeFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (storeFile.FileExists(LOG_TXT_FILE))
                        {
                            using (IsolatedStorageFileStream file = storeFile.OpenFile(LOG_TXT_FILE, FileMode.Open, FileAccess.ReadWrite))
                            {
                                // Moving the position to the current length makes the writer
                                // append after existing lines instead of overwriting from the
                                // start.
                                file.Position = file.Length;
                                try
                                {
                                    // Disposing the writer also closes the file stream under it,
                                    // and exceptions raised while writing are swallowed by the
                                    // inner catch.
                                    using (StreamWriter writer = new StreamWriter(file))
                                    {
                                        // Example: message "init" becomes "[" +
                                        // DateTime.Now.ToString() + "]init", formatted by the
                                        // current culture with no space after the bracket.
                                        string msg = "["+DateTime.Now.ToString()+"]"+message;
                                        writer.WriteLine(msg);
                                        writer.Flush();
                                        writer.Close();
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
                // Failures while opening the store or the file reach the caller unchanged.
                throw;
            }
        }
    }
}
