using System;
using System.IO;

namespace VelvoTro.TelemetryNetCommon
{
    public static class FileHelpers
    {
        /// <summary>
        /// Returns true if the file can be opened with the given access and sharing now, i.e. it
        /// exists and no other process holds it in a conflicting way.
        /// </summary>
        public static bool IsFileCouldBeOpened(this FileInfo file, FileAccess fileAccess, FileShare fileShare)
        {
            try
            {
                using (new FileStream(file.FullName, FileMode.Open, fileAccess, fileShare))
                    return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
