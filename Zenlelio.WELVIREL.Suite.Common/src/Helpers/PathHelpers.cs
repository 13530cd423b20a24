using System.Text.RegularExpressions;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Brings paths and URLs into one form, so the same location always gives the same text.
    /// </summary>
    public static class PathHelpers
    {
        private static readonly Regex _RepeatedSlashes = new(@"/{2,}", RegexOptions.Compiled);
        private static readonly Regex _RepeatedBackslashes = new(@"\\{2,}", RegexOptions.Compiled);

        /// <summary>
        /// A URL (scheme://...) gets forward slashes only; a file path gets backslashes only. Repeated
        /// separators become one, except the scheme's "//" and the leading "\\" of a UNC path.
        /// </summary>
        public static string NormalizePathOrUrl(string pathOrUrl)
        {
            if (string.IsNullOrEmpty(pathOrUrl))
            {
                return pathOrUrl;
            }

            int schemeIndex = pathOrUrl.IndexOf("://", StringComparison.Ordinal);
            if (schemeIndex > 0)
            {
                string rest = pathOrUrl.Substring(schemeIndex + 3).Replace('\\', '/');
                return pathOrUrl.Substring(0, schemeIndex + 3) + _RepeatedSlashes.Replace(rest, "/");
            }

            string path = pathOrUrl.Replace('/', '\\');
            bool isUnc = path.StartsWith(@"\\", StringComparison.Ordinal);
            path = _RepeatedBackslashes.Replace(path, @"\");

            return isUnc ? @"\" + path : path;
        }

        /// <summary>
        /// Gives a relative path with backslashes only, single separators and no "." parts; with
        /// <paramref name="trimLeadingSeparators"/> the leading separators are removed too.
        /// </summary>
        public static string NormalizeRelativePath(this string relativePath, bool trimLeadingSeparators = true)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return relativePath;
            }

            string path = _RepeatedBackslashes.Replace(relativePath.Replace('/', '\\'), @"\");
            path = string.Join(@"\", path.Split('\\').Where(part => part != "."));

            return trimLeadingSeparators ? path.TrimStart('\\') : path;
        }

        /// <summary>
        /// True for a UNC path (\\server\share or //server/share).
        /// </summary>
        public static bool IsUncPath(string path)
        {
            return !string.IsNullOrEmpty(path)
                && (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal));
        }

        /// <summary>
        /// The drive letter of a path like "Z:\Downloads"; '\0' when the path has none.
        /// </summary>
        public static char GetDriveLetter(string path)
        {
            return !string.IsNullOrEmpty(path) && path.Length >= 2 && path[1] == ':' && char.IsAsciiLetter(path[0])
                ? char.ToUpperInvariant(path[0])
                : '\0';
        }
    }
}
