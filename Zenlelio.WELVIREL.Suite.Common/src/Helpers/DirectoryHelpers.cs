/*
 * Copies a directory tree file by file and keeps each file's relative subfolder. Also checks, with
 * Windows access rules, whether the current user, directly or through one of its groups, has an
 * Allow rule on a directory that covers every requested right.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal static class DirectoryHelpers
    {
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwriteFiles, string filePattern = "*.*")
        {
            Directory.CreateDirectory(destinationDirectory);
            // ToList takes the file list before anything is copied, so files created under a
            // destination inside the source are not enumerated. When overwriteFiles is false,
            // File.Copy throws on an existing target.
            foreach (string sourceFile in Directory.EnumerateFiles(sourceDirectory, filePattern, SearchOption.AllDirectories).ToList())
            {
                // A file at b/c.txt below the source maps to b/c.txt below the destination, and
                // that folder is created before the copy.
                string destinationFile = Path.Combine(destinationDirectory, Path.GetRelativePath(sourceDirectory, sourceFile));
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile)!);
                File.Copy(sourceFile, destinationFile, overwriteFiles);
            }
        }

        internal static void CheckDirectoryAccess(string pathToDirectory, FileSystemRights rights, out int result)
        {
            CheckDirectoryAccess(WindowsIdentity.GetCurrent(), pathToDirectory, rights, out result);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage(Justification = "Not possible to configure file access rules right on the machine and server for different user groups")]
        private static void CheckDirectoryAccess(WindowsIdentity identity, string pathToDirectory, FileSystemRights rights, out int result)
        {
            result = -1;
            if (string.IsNullOrEmpty(pathToDirectory)) { return; }
            DirectoryInfo di = new(pathToDirectory);
            if (!di.Exists) { return; }

            result = 0;
            // Explicit and inherited rules are both read, with SecurityIdentifier identities so
            // they compare directly with the user and group SIDs.
            foreach (FileSystemAccessRule? rule in di.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>())
            {
                if (identity.User != null && identity.User.Equals(rule.IdentityReference) || identity.Groups != null && identity.Groups.Contains(rule.IdentityReference))
                {
                    // Every requested flag must be present: asking for Read and Write fails
                    // against a rule that grants only Read.
                    if ((rule.FileSystemRights & rights) == rights && rule.AccessControlType == AccessControlType.Allow)
                    {
                        // The access rule grants the required rights
                        result = 1;
                    }
                }
            }
        }
    }
}
