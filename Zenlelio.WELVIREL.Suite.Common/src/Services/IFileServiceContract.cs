using System.IO;
using System.Windows.Media.Imaging;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// The <see cref="IFileServiceContract"/> interface is an interface for exposing
    /// System.IO.File types and functionality with inversion of control and dependency injection.
    /// </summary>
    public interface IFileServiceContract
    {
        /// <summary>
        /// Opens a text file, reads all the text in the file into a string, and then closes the file.
        /// </summary>
        /// <param name="filePath">The file to open for reading.</param>
        string ReadAllText(string filePath);

        /// <summary>
        /// Asynchronously opens a text file, reads all the text in the file into a string.
        /// </summary>
        /// <param name="filePath">The file to open for reading.</param>
        /// <param name="cancellationToken">The cancellation token to observe.</param>
        /// <returns></returns>
        Task<string> ReadAllTextAsync(string filePath, CancellationToken cancellationToken = default);

        /// <summary>
        /// Opens a binary file, reads the contents of the file into a byte array, and then closes the file.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>A byte array containing the contents of the file.</returns>
        byte[] ReadAllBytes(string path);

        /// <summary>
        /// Opens a text file, reads all lines of the file, and then closes the file.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>A string array containing all lines of the file.</returns>
        string[] ReadAllLines(string path);

        /// <summary>
        /// Creates a new file, writes the specified string array to the file, and then closes the file.
        /// If the file already exists, it will be overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="contents">The string array to write to the file.</param>
        void WriteAllLines(string path, IEnumerable<string> contents);

        /// <summary>
        /// Creates a new file, writes the specified string to the file, and then closes the file.
        /// If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="content">The string to write to the file.</param>
        void WriteAllText(string path, string content);

        /// <summary>
        /// Stores the content into a new file and returns the path
        /// </summary>
        /// <param name="content">The content stored</param>
        /// <param name="directory">The target directory</param>
        /// <param name="filePattern">The filename pattern</param>
        /// <param name="filePatternArgs">The filename pattern arguments</param>
        string WriteFileContent(string content, string directory, string filePattern, params object[] filePatternArgs);

		/// <summary>
		/// Moves a file. Can also rename files (entry of the same directory).
		/// </summary>
		/// <param name="sourceFileName">The file to move.</param>
		/// <param name="destFileName">The new path for the file.</param>
		/// <param name="overWrite">If <see langword="true"/> file overwrite the destination file (if exists).</param>
		void Move(string sourceFileName, string destFileName, bool overWrite = false);

		/// <summary>
		/// Replaces an existing file with another existing file, deleting the original file and creating a backup of the replaced file.
		/// </summary>
		/// <param name="sourceFileName">The name of a file that replaces the file specified by destinationFileName.</param>
		/// <param name="destinationFileName">The name of the file being replaced by sourceFileName.</param>
		/// <param name="destinationBackupFileName">The name of a backup file for the file being replaced by the one specified in sourceFileName.</param>
		void Replace(string sourceFileName, string destinationFileName, string destinationBackupFileName);

		/// <summary>
		/// Determines whether the specified file exists.
		/// </summary>
		/// <param name="path">The file to check.</param>
		/// <returns><see langword="true"/> if the caller has the required permissions and path contains the name of an existing file; otherwise, <see langword="false"/>.</returns>
		bool Exists(string path);

		/// <summary>
		/// Deletes a file.
		/// </summary>
		/// <param name="path">The name of the file to be deleted. Wildcard characters are not supported.</param>
		void Delete(string path);

		/// <summary>
		/// Sets the specified <see cref="FileAttributes"/> of the file on the specified path.
		/// </summary>
		/// <param name="path">The path of the file.</param>
		/// <param name="fileAttributes">A bitwise combination of the enumeration values.</param>
		void SetAttributes(string path, FileAttributes fileAttributes);

		/// <summary>
		/// Opens an existing UTF-8 encoded text file for reading.
		/// </summary>
		/// <param name="softwareFilePath">The file to be opened for reading.</param>
		/// <returns>A <see cref="StreamReader"/> on the specified path.</returns>
		StreamReader OpenText(string softwareFilePath);

		/// <summary>
		/// Opens a <see cref="FileStream"/> on the specified path, with read and write access.
		/// </summary>
		/// <param name="path">The file to open.</param>
		/// <returns>A <see cref="FileStream"/> on the specified path.</returns>
		FileStream OpenRead(string path);

		/// <summary>
		/// Opens a <see cref="TextWriter"/> on the specified path.
		/// </summary>
		/// <param name="path">The file to open</param>
		/// <param name="append">If <see langword="true"/> the content will appended</param>
		/// <returns>A <see cref="StreamWriter"/> on the specified path denoting the text file additional write access.</returns>
		TextWriter OpenWrite(string path, bool append);

		/// <summary>
		/// Opens a <see cref="FileStream"/> on the specified path with write access.
		/// </summary>
		/// <param name="path">The file to open.</param>
		/// <returns>A <see cref="FileStream"/> with read and write access</returns>
		FileStream OpenWrite(string path);

		/// <summary>
		/// Creates or opens a file for writing UTF-8 encoded text.
		/// </summary>
		/// <param name="path">The file to be opened for writing.</param>
		/// <returns>A <see cref="StreamWriter"/> that writes to the specified file using UTF-8 encoding.</returns>
		StreamWriter CreateText(string path);

		/// <summary>
		/// Copies an existing file to a new file, and optionally overwrites an existing file.
		/// </summary>
		/// <param name="sourceFileName">The file to copy.</param>
		/// <param name="destinationFileName">The name of the destination file.</param>
		/// <param name="overwrite"><see langword="true"/> if the destination file can be overwritten; otherwise, <see langword="false"/>.</param>
		void Copy(string sourceFileName, string destinationFileName, bool overwrite);

		/// <summary>
		/// Creates a new file, writes the specified byte array to the file, and then closes the file. If the target file already exists, it is overwritten.
		/// </summary>
		/// <param name="path">The file to write to.</param>
		/// <param name="bytes">The bytes to write to the file.</param>
		void WriteAllBytes(string path, byte[] bytes);
		
		/// <summary>
		/// Get FileVersionInfo based on Assembly or Setup File
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		Version GetVersionInfo(string path);

		/// <summary>
		/// Get File Version of Assembly or Setup File
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		string GetFileVersion(string path);

		/// <summary>
		/// Constructs and initializes <see cref="IFileInfo"/> objects on the specified path.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns>A new <see cref="IFileInfo"/> object.</returns>
		IFileInfo GetFileInfo(string filePath);

		/// <summary>
		/// Determines a unique file name for the destination folder within the filename pattern, when a file with that name already exists
		/// </summary>
		/// <param name="destinationFolder"></param>
		/// <param name="filePattern">A pattern for the filename the user has to enter, e.g. backup_profile_{var}_{randomstring}</param>
		/// <param name="args">The arguments for the filename pattern, e.g. var -> "1.0", randomstring -> "abcdef123". "1900_01_01_00_00_00" has to be the last argument to indicate the default datetime in case of repeated generation when the date would be the same</param>
		/// <returns>The unique filename</returns>
		string DetermineUniqueFileName(string destinationFolder, string filePattern, params object[] args);

		/// <summary>
		/// Extracts the icon associated with the file at given path
		/// </summary>
		/// <param name="pathToFile"></param>
		/// <returns></returns>
		BitmapSource ExtractIconFromFile(string pathToFile);
	}
}
