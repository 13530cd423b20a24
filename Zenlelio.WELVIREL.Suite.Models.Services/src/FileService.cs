using System;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Implements a service that return information about files.
/// </summary>
[Export(typeof(IFileServiceContract))]
class FileService
    : IFileServiceContract
{
    private readonly ILogger<FileService> _Logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileService"/> class.
    /// </summary>
    /// <param name="loggerFactory"></param>
    [ImportingConstructor]
    public FileService([Import] ILoggerFactory loggerFactory)
    {
        // Fails at composition time rather than on the first log call when no logger factory is
        // supplied.
        _Logger = new Logger<FileService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Opens a text file, reads all the text in the file into a string, and then closes the file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public string ReadAllText(string filePath)
    {
        _Logger.LogTrace("Reading file to string: {filePath}", filePath);
        return File.ReadAllText(filePath);
    }

    /// <summary>
    /// Asynchronously opens a text file, reads all the text in the file into a string, and then closes the file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public Task<string> ReadAllTextAsync(string filePath, CancellationToken cancellationToken = default)
    {
        return File.ReadAllTextAsync(filePath, cancellationToken);
    }

    /// <summary>
    /// Opens a binary file, reads the contents of the file into a byte array, and then closes the file.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public byte[] ReadAllBytes(string path)
    {
        return File.ReadAllBytes(path);
    }

    /// <summary>
    /// Opens a text file, reads all lines of the file, and then closes the file.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public string[] ReadAllLines(string path)
    {
        return File.ReadAllLines(path);
    }

    /// <summary>
    /// Creates a new file, writes a collection of strings to the file, and then closes the file.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="contents"></param>
    public void WriteAllLines(string path,
        IEnumerable<string> contents)
    {
        File.WriteAllLines(path, contents);
    }

    /// <summary>
    /// Creates a new file, writes the specified string to the file, and then closes the file.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="content"></param>
    public void WriteAllText(string path, string content)
    {
        File.WriteAllText(path, content);
    }

    /// <summary>
    /// Determines the unique file name and copies and writes a file.
    /// </summary>
    /// <param name="content"></param>
    /// <param name="directory"></param>
    /// <param name="filePattern"></param>
    /// <param name="filePatternArgs"></param>
    /// <returns></returns>
    public string WriteFileContent(string content,
        string directory,
        string filePattern,
        params object[] filePatternArgs)
    {
        // Picking the name and writing the file are separate steps, so a file created in between
        // under the same name is overwritten by WriteAllText.
        string destinationFilePath = DetermineUniqueFileName(directory, filePattern, filePatternArgs);
        File.WriteAllText(destinationFilePath, content);
        return destinationFilePath;
    }

    /// <summary>
    /// Moves a file.
    /// </summary>
    /// <param name="sourceFileName"></param>
    /// <param name="destFileName"></param>
    /// <param name="overWrite"></param>
    public void Move(string sourceFileName, string destFileName,
        bool overWrite = false)
    {
        File.Move(sourceFileName, destFileName, overWrite);
    }

    /// <summary>
    /// Replaces the contents of a specified file with the contents of another file, deleting the original file, and creating a backup of the replaced file.
    /// </summary>
    /// <param name="sourceFileName"></param>
    /// <param name="destinationFileName"></param>
    /// <param name="destinationBackupFileName"></param>
    public void Replace(string sourceFileName, string destinationFileName, string destinationBackupFileName)
    {
        File.Replace(sourceFileName, destinationFileName, destinationBackupFileName);
    }

    /// <summary>
    /// Determines whether the specified file exists.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool Exists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Deletes the specified file.
    /// </summary>
    /// <param name="path"></param>
    public void Delete(string path)
    {
        File.Delete(path);
    }

    /// <summary>
    /// Sets the specified FileAttributes of the file on the specified path.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileAttributes"></param>
    public void SetAttributes(string path, FileAttributes fileAttributes)
    {
        File.SetAttributes(path, fileAttributes);
    }

    /// <summary>
    /// Opens an existing UTF-8 encoded text file for reading.
    /// </summary>
    /// <param name="softwareFilePath"></param>
    /// <returns></returns>
    public StreamReader OpenText(string softwareFilePath)
    {
        return File.OpenText(softwareFilePath);
    }

    /// <summary>
    /// Opens an existing file for reading.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public FileStream OpenRead(string path)
    {
        return File.OpenRead(path);
    }

    /// <summary>
    /// Gets a writer at the specified path.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="append"></param>
    /// <returns></returns>
    public TextWriter OpenWrite(string path, bool append)
    {
        // The append flag decides whether existing content is kept; with false the file is
        // truncated or created.
        return new StreamWriter(path, append);
    }

    /// <summary>
    /// Opens a file stream for writing.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public FileStream OpenWrite(string path)
    {
        // File.OpenWrite does not truncate, so writing fewer bytes than the file holds leaves old
        // bytes at the end.
        return File.OpenWrite(path);
    }

    /// <summary>
    /// Gets a text writer at the specified path.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public StreamWriter CreateText(string path)
    {
        return File.CreateText(path);
    }

    /// <summary>
    /// Creates a new file, writes the specified byte array to the file, and then closes the file. If the target file already exists, it is overwritten.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="bytes"></param>
    public void WriteAllBytes(string path, byte[] bytes)
    {
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// Return the file version major, minor, build and revision numbers contained in the specified file.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Version? GetVersionInfo(string path)
    {
        // A missing or empty path returns null instead of throwing.
        if (string.IsNullOrEmpty(path) || !Exists(path))
        {
            return null;
        }

        var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
        // Uses the file version fields, not the product version; a file with no version resource
        // gives 0.0.0.0.
        return new Version(info.FileMajorPart, 
            info.FileMinorPart, 
            info.FileBuildPart, 
            info.FilePrivatePart);
    }

    /// <summary>
    /// Return the file version as string (major.minor.build.revision) from the specified file.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public string? GetFileVersion(string path)
    {
        // Same check as GetVersionInfo, so a missing file gives null here without calling it.
        if (string.IsNullOrEmpty(path) || !Exists(path))
        {
            return null;
        }

        var version = GetVersionInfo(path);
        if (version is null)
        {
            return null;
        }

        return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    /// <summary>
    /// Copies an existing file to a new file.Overwriting a file of the same name is allowed.
    /// </summary>
    /// <param name="sourceFileName"></param>
    /// <param name="destinationFileName"></param>
    /// <param name="overwrite"></param>
    public void Copy(string sourceFileName,
        string destinationFileName,
        bool overwrite)
    {
        File.Copy(sourceFileName, destinationFileName, overwrite);
    }

    /// <summary>
    /// Gets a wrapped class object for a file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public IFileInfo GetFileInfo(string filePath)
    {
        return new SuiteFileInfo(new FileInfo(filePath));
    }

    /// <summary>
    /// Determines unique filename to avoid overriding other files
    /// </summary>
    /// <param name="destinationFolder"></param>
    /// <param name="filePattern"></param>
    /// <param name="args"></param>
    public string DetermineUniqueFileName(string destinationFolder, string filePattern,
        params object[] args)
    {
        // The name and extension are taken from the unformatted pattern, so numbered fallback
        // names reuse the pattern placeholders and are formatted again with the same arguments.
        string extensionLessFileName = Path.GetFileNameWithoutExtension(filePattern);
        string extension = Path.GetExtension(filePattern);

        // The first attempt formats with the current culture while the numbered attempts use the
        // invariant culture, so culture-sensitive arguments can render differently between them.
        string formattedFileName = Path.Combine(destinationFolder, string.Format(filePattern, args));

        // Listed once up front; files created while the loop runs are not seen. The search uses
        // only the pattern extension, so an empty extension lists every file.
        string[] existingFiles = Directory.GetFiles(destinationFolder, "*" + extension);
    
        int count = 1;
    
        // The comparison is exact and case-sensitive, so an existing file that differs only in
        // letter case does not count as a clash.
        while (existingFiles.Any(file => string.Equals(file, formattedFileName, StringComparison.InvariantCulture)))
        {
            // Example: pattern "report_{0}.txt" with "A" gives "report_A.txt", then
            // "report_A_(1).txt", "report_A_(2).txt" and so on until a name is free.
            string fileName = extensionLessFileName + "_(" + count + ")" + extension;
            formattedFileName = Path.Combine(destinationFolder, string.Format(System.Globalization.CultureInfo.InvariantCulture, fileName, args));
            count++;
        }
    
        return formattedFileName;
    }

    /// <summary>
    /// Extracts the associated icon from the specified executable file.
    /// </summary>
    /// <param name="pathToFile">Path to the executable file (.exe).</param>
    /// <returns>Icon object on success; otherwise null.</returns>
    public System.Windows.Media.Imaging.BitmapSource? ExtractIconFromFile(string pathToFile)
    {
        if (!Exists(pathToFile))
        {
            throw new FileNotFoundException("The file " + pathToFile + " was not found.");
        }
        else if (Path.GetExtension(pathToFile) != ".exe")
        {
            throw new ArgumentException("The file " + pathToFile + " is not an executable.");
        }

        // Returns null when no icon can be taken from the file, and the method then returns null.
        var icon = System.Drawing.Icon.ExtractAssociatedIcon(pathToFile);

        return icon is null
            ? null
            : System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
    }
}
