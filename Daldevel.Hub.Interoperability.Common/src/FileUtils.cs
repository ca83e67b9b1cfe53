using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// General file util
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Combines the specified paths(s) by using the default path separator.
        /// </summary>
        /// <param name="path1">The first path to combine</param>
        /// <param name="path2">The second path to combine</param>
        /// <returns></returns>
        public static string Combine(string path1, string path2)
        {
            return Combine(path1, path2, null);
        }
        /// <summary>
        /// Combines the specified paths.
        /// </summary>
        /// <param name="path1">The first path to combine</param>
        /// <param name="path2">The second path to combine</param>
        /// <param name="pathSeparator">The path separator</param>
        /// <returns></returns>
        public static string Combine(string path1, string path2, string pathSeparator)
        {
            if (string.IsNullOrEmpty(pathSeparator))
            {
                // Null or empty separator falls back to the platform directory separator, so the
                // two-argument overload always joins with it.
                pathSeparator = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
            }

            // An empty side yields the other side unchanged, with no separator added; both empty
            // returns path2 as given.
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }

            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }

            // Only a separator already at the end of path1 is checked; a leading separator on
            // path2 is kept, so "a\" + "\b" gives "a\\b".
            if (path1.EndsWith(pathSeparator)) // last character of path1 is already pathSeperator
            {
                return path1 + path2;
            }

            return path1 + pathSeparator + path2;
        }

        /// <summary>
        /// Determines whether a path contains the specified segment.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="segment">The segment to find.</param>
        /// <returns>
        ///   <c>True</c> if the specified path contains the segment; otherwise, <c>False</c>.
        /// </returns>
        public static bool Contains(string path, string segment)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // A blank segment counts as present in any non-blank path.
            if (string.IsNullOrWhiteSpace(segment))
            {
                return true;
            }

            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

            // Matches whole segments only, ignoring case: "C:\Data\x" contains "data" but not
            // "dat".
            return path.Split(separators).Contains(segment, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies a file or a directory (which recursively copies sub-files/directories).
        /// </summary>
        /// <param name="sourceFileOrDirectoryPath">The source file/directory path.</param>
        /// <param name="destinationFileOrDirectoryPath">The destination file/directory path.</param>
        /// <returns>
        ///   <c>True</c> if the operation succeeded; otherwise, <c>False</c>.
        /// </returns>
        public static bool CopyFiles(string sourceFileOrDirectoryPath, string destinationFileOrDirectoryPath)
        {
            if (string.IsNullOrEmpty(sourceFileOrDirectoryPath)
                || string.IsNullOrEmpty(destinationFileOrDirectoryPath))
            {
                return false;
            }

            string sourceFile = sourceFileOrDirectoryPath;

            bool isDirectory = false;

            // A directory source is mirrored recursively; child results are ignored, so a failed
            // file copy inside still leaves true.
            if (Directory.Exists(sourceFileOrDirectoryPath))
            {
                isDirectory = true;

                CreateDirectory(destinationFileOrDirectoryPath);

                foreach (string sourceFileSystemEntry in Directory.GetFileSystemEntries(sourceFileOrDirectoryPath))
                {
                    // Children are joined with the platform separator.
                    CopyFiles(sourceFileSystemEntry, destinationFileOrDirectoryPath + Path.DirectorySeparatorChar + Path.GetFileName(sourceFileSystemEntry));
                }
            }

            if (!isDirectory)
            {
                try
                {
                    // The read-only flag on an existing target is cleared first, because File.Copy
                    // with overwrite cannot replace a read-only file.
                    SetFileReadOnly(destinationFileOrDirectoryPath, false);
                    // The parent folder is created before copying; CreateDirectory returns false
                    // and does nothing when it already exists.
                    CreateDirectory(Path.GetDirectoryName(destinationFileOrDirectoryPath));
                    File.Copy(sourceFile, destinationFileOrDirectoryPath, true);
                }
                catch
                {
                    // Any failure on a single file reports false rather than throwing.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the directory structure in the file system.
        /// </summary>
        /// <param name="path">The path to create.</param>
        /// <param name="catchExceptions">if set to <c>True</c> any exceptions are caught and ignored.</param>
        /// <returns>
        ///   <c>True</c> if the directory was created; otherwise <c>False</c> (including exceptions).
        /// </returns>
        public static bool CreateDirectory(string path, bool catchExceptions = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Environment variables such as %TEMP% are expanded before the existence check and
            // creation.
            path = Environment.ExpandEnvironmentVariables(path);

            if (Directory.Exists(path))
            {
                // False here means "already present", not failure, so callers cannot tell the two
                // apart by the return value.
                return false;
            }

            if (catchExceptions)
            {
                try
                {
                    Directory.CreateDirectory(path);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Without catchExceptions, errors from Directory.CreateDirectory propagate to the
            // caller.
            Directory.CreateDirectory(path);
            return true;
        }

        /// <summary>
        /// Deletes files in a specified directory.
        /// </summary>
        /// <param name="path">The node error directory.</param>
        /// <param name="deleteStartingDirectory">if set to <c>True</c> the starting directory gets deleted.</param>
        /// <param name="recursive">if set to <c>True</c> the method recurses the subdirectories.</param>
        /// <param name="deleteSubDirectories">if set to <c>True</c> the method deletes the subdirectories.</param>
        /// <param name="throwError">if set to <c>True</c> the method throws exceptions on error.</param>
        /// <param name="excludingFiles"><c>[Optional]</c> The list of the files to exclude.</param>
        /// <param name="includingFiles"><c>[Optional]</c> The list of the files to delete.</param>
        /// <returns>
        ///   <c>True</c> if method succeeds; otherwise <c>False</c>.
        /// </returns>
        public static bool DeleteDirectory(string path, bool deleteStartingDirectory = true, bool recursive = true, bool deleteSubDirectories = true, bool throwError = true, string[] excludingFiles = null, string[] includingFiles = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            // A missing path counts as already deleted and reports success.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return true;
            }

            if (excludingFiles == null)
            {
                excludingFiles = new string[] { };
            }

            if (includingFiles == null)
            {
                includingFiles = new string[] { };
            }

            // Directory.GetFiles throws if the expanded path names a file rather than a directory.
            string[] files = Directory.GetFiles(path);

            foreach (string file in files)
            {
                try
                {
                    string name = Path.GetFileName(file);

                    // Exclusions take precedence over inclusions and match by file name only,
                    // case-sensitively.
                    if (excludingFiles.Length > 0 && Array.IndexOf(excludingFiles, name) > -1)
                    {
                        continue;
                    }

                    // An empty include list means every non-excluded file is deleted.
                    if (includingFiles.Length <= 0)
                    {
                        File.Delete(file);
                    }

                    if (Array.IndexOf(includingFiles, name) > -1)
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception)
                {
                    if (throwError)
                    {
                        throw;
                    }
                    // With throwError off, the first failing file stops the whole operation and
                    // returns false; later files and subdirectories are left as they are.
                    return false;
                }
            }

            string[] dirs = Directory.GetDirectories(path);

            if (recursive)
            {
                foreach (string dir in dirs)
                {
                    if (!Directory.Exists(dir))
                    {
                        continue;
                    }

                    // Subdirectories are removed only when deleteSubDirectories is set; the same
                    // file filters apply at every depth.
                    DeleteDirectory(dir, deleteSubDirectories, true, deleteSubDirectories, throwError, excludingFiles, includingFiles);
                }
            }

            if (deleteStartingDirectory)
            {
                try
                {
                    // Directory.Delete is non-recursive, so it fails if excluded or skipped
                    // entries remain; that failure is swallowed when throwError is off, and true
                    // is still returned.
                    Directory.Delete(path);
                }
                catch (Exception)
                {
                    if (throwError)
                    {
                        throw;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if a directory exists and if not, will try to create the folder
        /// </summary>
        /// <param name="folder">The path of the directory</param>
        /// <returns>False if the directory already existed before the call; otherwise True</returns>
        public static bool EnsureDirectoryExists(string folder)
        {
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(Environment.ExpandEnvironmentVariables(folder)))
            {
                return false;
            }

            // Relies on CreateDirectory throwing on failure, so true here means the folder was
            // just created.
            CreateDirectory(folder);

            return true;
        }

        /// <summary>
        /// Ensures that a filename ends with the specified extension.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="extension">The extension.</param>
        /// <returns>
        /// The filename updated with the extension
        /// </returns>
        public static string EnsureExtension(string filename, string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return filename;
            }

            // Accepts the extension with or without a leading dot: ("a", "txt") and ("a", ".txt")
            // both give "a.txt".
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }

            // The empty-filename check comes after the extension checks, so a null filename with a
            // null extension returns null, not an empty string.
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }

            // Comparison is case-sensitive, so "A.TXT" with ".txt" becomes "A.TXT.txt".
            if (filename.EndsWith(extension))
            {
                return filename;
            }

            return filename + extension;
        }

        /// <summary>
        /// Check if a file exists on the file system.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>True</c> if the specified file exists; otherwise, <c>False</c>.
        /// </returns>
        public static bool Exists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            return File.Exists(path);
        }

        /// <summary>
        /// Determines whether the specified file is hidden.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>True</c> if the specified file is hidden; otherwise, <c>False</c>.
        /// </returns>
        public static bool FileIsHidden(string fileName)
        {
            FileInfo file = new FileInfo(fileName);

            // FileInfo.Attributes throws for a path that does not exist.
            return (file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        }

        /// <summary>
        /// Determines whether the specified file is read only.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>True</c> if the specified file is read only; otherwise, <c>False</c>.
        /// </returns>
        public static bool FileIsReadOnly(string fileName)
        {
            FileInfo file = new FileInfo(fileName);

            return file.IsReadOnly;
        }

        /// <summary>
        /// Determines whether the specified file name is valid.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>True</c> if the specified file name is valid; otherwise, <c>False</c>.
        /// </returns>
        public static bool FileIsValid(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            FileInfo file = new FileInfo(fileName);
            // Only files that exist and are non-empty count as valid.
            return file.Length > 0;
        }

        /// <summary>
        /// Returns the assembly version for a given assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>
        /// The assembly version.
        /// </returns>
        public static string GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            string location = assembly.Location;

            // Assemblies loaded from memory have an empty Location and yield null.
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            return FileVersionInfo.GetVersionInfo(location).FileVersion;
        }

        /// <summary>
        ///  Returns the directory portion of a file path.
        /// </summary>
        /// <param name="fileName">Full path to file.</param>
        /// <returns>Directory a file is in.</returns>
        public static string GetDirectoryName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetDirectoryName(fileName);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the size of a directory.
        /// </summary>
        /// <param name="directory">The directory to calculate.</param>
        /// <param name="includeSubDirectories">if set to <c>True</c> to include subdirectories in the calculation.</param>
        /// <returns>
        /// The size in bytes.
        /// </returns>
        public static long GetDirectorySize(string directory, bool includeSubDirectories)
        {
            if (!Directory.Exists(directory))
            {
                return 0;
            }

            long length = 0;

            DirectoryInfo directoryInfo = new DirectoryInfo(directory);

            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                length += fileInfo.Length;
            }

            if (!includeSubDirectories)
            {
                return length;
            }

            foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
            {
                length += GetDirectorySize(subDirectoryInfo.FullName, true);
            }

            return length;
        }

        /// <summary>
        /// Gets the display file size.
        /// </summary>
        /// <param name="bytes">The size in bytes.</param>
        /// <returns>The size of the file, depending on its size the return is different.</returns>
        public static string GetDisplayFileSize(long bytes)
        {
            if (bytes <= 0)
            {
                // Zero and negative sizes share this text.
                return "0 Byte";
            }

            // Thresholds are binary multiples: 1,073,741,824 = 1024³, 1,048,576 = 1024².
            if (bytes >= 1073741824L)
            {
                // The custom format groups digits with spaces and shows one decimal, e.g.
                // 1,610,612,736 bytes gives "1.5 GB".
                return (bytes / 1073741824.0f).ToString("### ### ##0.0 GB");
            }

            if (bytes >= 1048576L)
            {
                return (bytes / 1048576.0f).ToString("### ### ##0.0 MB");
            }

            if (bytes >= 1024L)
            {
                return (bytes / 1024.0f).ToString("### ### ##0.0 KB");
            }

            return bytes.ToString("# ##0 Bytes");
        }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// The file extension.
        /// </returns>
        public static string GetExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetExtension(fileName);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the encoding of a file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static Encoding GetFileEncoding(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }

            FileInfo fileInfo = new FileInfo(fileName);

            try
            {
                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    // Big-endian UTF-16 is tested before little-endian and UTF-8; the first
                    // preamble fully matched at the start of the file wins.
                    foreach (Encoding encodingCheck in new[] { Encoding.BigEndianUnicode, Encoding.Unicode, Encoding.UTF8 })
                    {
                        // Each candidate preamble is compared from the start of the file again.
                        fileStream.Position = 0;

                        byte[] preamble = encodingCheck.GetPreamble();

                        bool same = true;

                        for (int i = 0; same && i < preamble.Length; i++)
                        {
                            same = preamble[i] == fileStream.ReadByte();
                        }

                        if (same)
                        {
                            return encodingCheck;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Without a recognised byte-order mark, or on a read error, the platform default
            // encoding is assumed.
            return Encoding.Default;
        }

        /// <summary>
        /// Gets the filename part of a path
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static string GetFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            return Path.GetFileName(fileName);
        }

        /// <summary>
        /// Gets the file name without extension.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// The file name without extension.
        /// </returns>
        public static string GetFileNameWithoutExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetFileNameWithoutExtension(fileName);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the file size.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// The file size in bytes.
        /// </returns>
        public static long GetFileSize(string fileName)
        {
            if (!File.Exists(fileName))
            {
                // -1 marks a missing file, so callers can tell it apart from an empty one.
                return -1;
            }

            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.Length;
        }

        /// <summary>
        /// Returns the file version for a given file name
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>
        /// The file version.
        /// </returns>
        public static string GetFileVersion(string fileName)
        {
            // FileVersionInfo.GetVersionInfo throws FileNotFoundException for a missing file.
            return fileName != null ? FileVersionInfo.GetVersionInfo(fileName).FileVersion : null;
        }

        /// <summary>
        /// Gets the full path from a path and takes care of environment variables.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// The full path.
        /// </returns>
        public static string GetFullPath(string path)
        {
            //Check not null or empty
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            string expandEnvironmentVariables = Environment.ExpandEnvironmentVariables(path);

            try
            {
                // Quotes and surrounding whitespace are removed after expansion, so a quoted path
                // like "\"%TEMP%\\x\"" resolves.
                return Path.GetFullPath(StringHelper.RemoveQuotes(expandEnvironmentVariables).Trim());
            }
            catch
            {
            }

            // Null signals a path that could not be resolved, unlike the empty input, which is
            // returned unchanged.
            return null;
        }

        /// <summary>
        /// Gets the relative path from the current directory.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static string GetRelativePath(string filePath)
        {
            return GetRelativePath(Directory.GetCurrentDirectory(), filePath);
        }

        /// <summary>
        /// Gets the relative path.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// The relative path.
        /// </returns>
        public static string GetRelativePath(string rootPath, string filePath)
        {
            if (rootPath == null)
            {
                rootPath = string.Empty;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }

            // Both paths are made absolute and split on the platform separator; a leading or
            // trailing separator is trimmed so that it leaves no empty segment.
            string[] rootDirs = Path.GetFullPath(rootPath).Trim(Path.DirectorySeparatorChar)
                .Split(Path.DirectorySeparatorChar);

            string[] fileDirs = Path.GetFullPath(filePath).Trim(Path.DirectorySeparatorChar)
                .Split(Path.DirectorySeparatorChar);

            int startingIndex = 0;

            for (int i = 0; i < Math.Min(rootDirs.Length, fileDirs.Length); i++)
            {
                // Segments are compared ignoring case.
                if (!rootDirs[i].Equals(fileDirs[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }

                startingIndex++;
            }

            // With no common leading segment, such as different drives, the original file path is
            // returned.
            if (startingIndex == 0)
            {
                return filePath;
            }

            StringBuilder pathBuilder = new StringBuilder();

            // One ".." per root segment past the common prefix: root "C:\a\b", file "C:\a\c\f.txt"
            // gives "..\c\f.txt".
            for (int i = startingIndex; i < rootDirs.Length; i++)
            {
                if (i > startingIndex)
                {
                    pathBuilder.Append(Path.DirectorySeparatorChar);
                }

                pathBuilder.Append("..");
            }

            if (pathBuilder.Length == 0)
            {
                // When the file lies under the root, the result starts with ".": root "C:\a", file
                // "C:\a\c\f.txt" gives ".\c\f.txt".
                pathBuilder.Append(".");
            }

            for (int i = startingIndex; i < fileDirs.Length; i++)
            {
                pathBuilder.Append(Path.DirectorySeparatorChar);
                pathBuilder.Append(fileDirs[i]);
            }

            return pathBuilder.ToString();
        }

        /// <summary>
        /// Determines if a path represents a directory or not.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsDirectory(string path)
        {
            try
            {
                // A path that does not exist also throws here and so reports false.
                return File.GetAttributes(path).HasFlag(FileAttributes.Directory);
            }
            catch
            {  // if it fails, it's not a directory
                return false;
            }
        }

        /// <summary>
        /// Determines whether the file path is valid.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>True</c> if valid; otherwise, <c>False</c>.
        /// </returns>
        public static bool IsFilePathValid(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            try
            {
                // ReSharper disable ObjectCreationAsStatement
                new FileInfo(filePath);
                // ReSharper restore ObjectCreationAsStatement

                return true;
            }
            catch (ArgumentException)
            {
            }
            catch (PathTooLongException)
            {
            }
            catch (NotSupportedException)
            {
            }

            return false;
        }

        /// <summary>
        /// Reads all bytes from a file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// The bytes read.
        /// </returns>
        public static byte[] ReadAllBytes(string path)
        {
            byte[] buffer;

            // FileShare.ReadWrite lets the file be read while other processes hold it open for
            // writing.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int offset = 0;
                long length = fileStream.Length;

                // A single byte array cannot hold more than Int32.MaxValue bytes.
                if (length > Int32.MaxValue)
                {
                    throw new IOException("File too long");
                }

                int count = (int)length;
                buffer = new byte[count];

                // Stream.Read may return fewer bytes than asked, so the loop continues until the
                // buffer is full.
                while (count > 0)
                {
                    int read = fileStream.Read(buffer, offset, count);

                    if (read == 0)
                    {
                        // A file that shrinks after its length was taken ends the read with an
                        // exception rather than a partly filled buffer.
                        throw new InvalidOperationException("End of file reached before expected");
                    }

                    offset += read;
                    count -= read;
                }
            }

            return buffer;
        }

        /// <summary>
        /// Reads all text.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// The text.
        /// </returns>
        public static string ReadAllText(string path)
        {
            return ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// Reads all text.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public static string ReadAllText(string path, Encoding encoding)
        {
            // Opened with shared read/write access, so files locked for writing by others can
            // still be read.
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // A byte-order mark in the file overrides the given encoding, which is
                // StreamReader's default detection.
                using (StreamReader streamReader = new StreamReader(fileStream, encoding))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Sets the file read only property.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="value">if set to <c>True</c> sets as ReadOnly.</param>
        public static void SetFileReadOnly(string fileName, bool value)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            bool fileReadOnly = FileIsReadOnly(fileName);

            if (fileReadOnly && !value)
            {
                // XOR clears the flag here only because the file is known to be read-only.
                File.SetAttributes(fileName, File.GetAttributes(fileName) ^ FileAttributes.ReadOnly);
            }
            else if (!fileReadOnly && value)
            {
                File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Splits executable path and parameters
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static string[] SplitExecutableAndParams(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return new string[] { string.Empty, string.Empty };
            }

            if (line.StartsWith("\""))
            {
                // Searches after the opening quote, so pos is relative to index 1 and pos + 2
                // reaches just past the closing quote: "\"C:\a b\x.exe\" -v" splits into the
                // quoted path and "-v".
                int pos = line.Substring(1).IndexOf("\"", StringComparison.Ordinal);

                // A missing closing quote, or an empty quoted part, falls through and returns the
                // whole line as the executable.
                if (pos > 0)
                {
                    string executable = line.Substring(0, pos + 2).Trim();
                    string parameters = line.Substring(pos + 2).Trim();

                    return new[] { executable, parameters };
                }
            }
            else
            {
                // An unquoted line splits at the first space; no space means no parameters.
                int pos = line.IndexOf(" ", StringComparison.Ordinal);

                if (pos > 0)
                {
                    string executable = line.Substring(0, pos).Trim();
                    string parameters = line.Substring(pos).Trim();

                    return new[] { executable, parameters };
                }
            }

            return new[] { line, string.Empty };
        }

        /// <summary>
        /// Trim a file name of invalid path characters.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// The trimmed name.
        /// </returns>
        public static string TrimFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            char[] invalidChars = Path.GetInvalidFileNameChars();

            foreach (char c in invalidChars)
            {
                name = name.Replace(c.ToString(CultureInfo.InvariantCulture), string.Empty);
            }

            return name;
        }

        /// <summary>
        /// Removes all illegal chars from a file path
        /// </summary>
        /// <param name="value">The path or file name</param>
        /// <param name="token">The token to replace illegal character, will remove char if empty</param>
        /// <returns></returns>
        public static string TrimIllegalChars(string value, string token = "")
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Replaces both invalid file-name and invalid path characters, so separators such as
            // '\' are removed too.
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            for (int i = 0; i < invalidChars.Length; i++)
            {
                char illegalChar = invalidChars[i];
                value = value.Replace(illegalChar.ToString(CultureInfo.InvariantCulture), token);
            }

            return value;
        }

        /// <summary>
        /// Removes all illegal chars from a file path, and the given extra chars too
        /// </summary>
        public static string TrimIllegalChars(string value, string token, char[] extraIllegalChars)
        {
            value = TrimIllegalChars(value, token);
            foreach (char c in extraIllegalChars ?? Array.Empty<char>())
            {
                value = value?.Replace(c.ToString(CultureInfo.InvariantCulture), token);
            }

            return value;
        }

        /// <summary>
        /// Removes all illegal chars from a file name
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string TrimIllegalFileChars(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string invalidChars = new string(Path.GetInvalidFileNameChars());

            for (int i = 0; i < invalidChars.Length; i++)
            {
                char illegalChar = invalidChars[i];
                value = value.Replace(illegalChar.ToString(CultureInfo.InvariantCulture), string.Empty);
            }

            return value;
        }

        /// <summary>
        /// Removes all illegal chars from a file path
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string TrimIllegalPathChars(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string invalidChars = new string(Path.GetInvalidPathChars());

            for (int i = 0; i < invalidChars.Length; i++)
            {
                char illegalChar = invalidChars[i];
                value = value.Replace(illegalChar.ToString(CultureInfo.InvariantCulture), string.Empty);
            }

            return value;
        }

        /// <summary>
        /// Validates the name of the file.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>True</c> if valid; otherwise, <c>False</c>.
        /// </returns>
        public static bool ValidateFileName(string name)
        {
            if (name == null)
            {
                return false;
            }

            foreach (char c in name)
            {
                // Letters, digits, whitespace, '_' and '-' are accepted; an empty name is valid.
                if (!char.IsWhiteSpace(c) && !char.IsLetterOrDigit(c) && c != '_' && c != '-')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Excludes the train slash.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>
        /// The directory without the trainslash
        /// </returns>
        public static string ExcludeTraillingSlash(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return directory;
            }

            // Only backslashes are trimmed, and all of them, so "C:\a\\" gives "C:\a".
            return directory.TrimEnd('\\');
        }

        /// <summary>
        /// Includes the train slash.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// The path with the train slash
        /// </returns>
        public static string IncludeTraillingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // Empty input becomes a single backslash.
                return @"\";
            }

            if (path.EndsWith(@"\"))
            {
                return path;
            }

            return path + @"\";
        }
    }
}
