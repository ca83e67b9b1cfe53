/*
 * Static helpers around SharpZipLib for reading text out of zip archives, extracting archives to
 * disk, and building single-entry archives in memory or on disk. The readers treat a ZipException
 * as a need for a password: they ask the user through UIService, set the answer on the stream and
 * retry the same entry until it reads or the user gives a blank answer. Most other failures are
 * logged and reported as null or false rather than thrown. Extraction checks each entry's resolved
 * path against the target directory and caps the bytes written for each entry near its declared
 * size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ZipHelper
    {
        public ZipHelper()
        {
        }

        /// <summary>
        /// Returns the text of every file entry in archive order, decoded by StreamReader, and
        /// skips directory entries. A null or empty name returns null, and a failure while opening
        /// the file or walking its entries is logged, shown as an invalid format message and
        /// returns null.
        /// </summary>
        public static string[] GetZipFilesContent(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var listContent = new List<string>();
            try
            {
                using (var fs = File.OpenRead(fileName))
                using (var s = new ZipInputStream(fs))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        if (!theEntry.IsFile)
                        {
                            continue;
                        }

                        // Retry loop for one entry. It ends on a successful read, on a blank
                        // password, or on a non-zip error, which drops the whole result and
                        // returns null.
                        while (true)
                        {
                            try
                            {
                                var data = new byte[2048];
                                var strm = new MemoryStream();
                                int read;
                                while ((read = s.Read(data, 0, data.Length)) > 0)
                                {
                                    strm.Write(data, 0, read);
                                }

                                strm.Seek(0, SeekOrigin.Begin);

                                using (var sr = new StreamReader(strm))
                                {
                                    listContent.Add(sr.ReadToEnd());
                                }

                                break;
                            }
                            catch (ZipException ex)
                            {
                                LogManager.LogDebug(ex);

                                var password = GetZipPasswordFromDialog();
                                // The password is set before the blank check, and the next pass
                                // reads the same entry again with it.
                                s.Password = password;

                                if (string.IsNullOrWhiteSpace(password))
                                {
                                    throw new UserCancelConnectionException();
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogSilentError(ex);
                                return null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(Properties.MsgResources.InvalidFileFormat);
                return null;
            }

            return listContent.ToArray();
        }

        private static string GetZipPasswordFromDialog()
        {
            return UIService.ShowLoginPassword(null, null, null);
        }

        /// <summary>
        /// Zips the folder recursively into a file named fileZipName in the folder's parent
        /// directory. For example, folderPath C:\data\logs with the name logs.zip gives
        /// C:\data\logs.zip. Errors are logged and return false.
        /// </summary>
        public static bool CreateZipFileFromFolder(string folderPath, string fileZipName)
        {
            try
            {
                var fastZip = new FastZip();

                var fileFilter = string.Empty;

                // Recurse into sub directories.
                const bool recurse = true;

                fastZip.CreateZip(Path.Combine(Path.GetDirectoryName(folderPath) ?? string.Empty, fileZipName), folderPath, recurse, fileFilter);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes data as UTF-8 into a one-entry archive named internalName and overwrites
        /// outPathname with it; exceptions are not caught here.
        /// </summary>
        public static void CreateZipFileFromString(string outPathname, string internalName, string data, string password = "")
        {
            byte[] result = CreateZipBytesFromBytes(internalName, System.Text.Encoding.UTF8.GetBytes(data), password);
            File.WriteAllBytes(outPathname, result);
        }


        /// <summary>
        /// Builds a complete one-entry archive in memory, with the given password set on the output
        /// stream, and returns its bytes.
        /// </summary>
        public static byte[] CreateZipBytesFromBytes(string archiveName, byte[] data, string password = "")
        {
            using (var outputMemStream = new MemoryStream())
            using (var zipStream = new ZipOutputStream(outputMemStream)
            {Password = password, IsStreamOwner = false})
            {
                // Level 9 is the highest compression level. IsStreamOwner false above keeps
                // outputMemStream open after zipStream is closed, so ToArray still works.
                zipStream.SetLevel(9); 

                var newEntry = new ZipEntry(archiveName);
                // The size is set before PutNextEntry so the entry header can carry it.
                newEntry.Size = data.Length;
                zipStream.PutNextEntry(newEntry);

                new MemoryStream(data).CopyTo(zipStream);
                zipStream.CloseEntry();
            
                // Finish writes the archive's closing records, and the bytes are copied out only
                // after that, so the returned array is a complete archive.
                zipStream.Finish();
                zipStream.Close();
                return outputMemStream.ToArray();
            }
        }


        /// <summary>
        /// Reads the whole input file into memory, zips it as archiveName and overwrites outPath;
        /// I/O errors reach the caller.
        /// </summary>
        public static void CreateZipFileFromFile(string inFilename, string outPath, string archiveName, string password)
        {
	        byte[] result = CreateZipBytesFromBytes(archiveName, File.ReadAllBytes(inFilename), password);
	        File.WriteAllBytes(outPath, result);
		}

		/// <summary>
		/// Returns one named entry's content decoded as UTF-8. It returns null for a null or empty
		/// stream, a blank name, an entry that isn't found, a blank password answer, or any non-zip
		/// error.
		/// </summary>
		public static string GetFileInZipStream(Stream dataStream, string archiveFilename)
        {
            if (dataStream == null || dataStream.Length <= 0
                                   || string.IsNullOrWhiteSpace(archiveFilename))
            {
                return null;
            }

            var zipFile = new ZipFile(dataStream);
            var index = zipFile.GetEntry(archiveFilename);
            if (index == null)
            {
                return null;
            }

            {
                var bufferSize = 2048;
                var data = new byte[bufferSize];
                // Caps the copy at the entry size rounded up to whole 2048-byte buffers. A
                // 5000-byte entry gives ceil(5000 / 2048) = 3 buffers, so 6144 bytes. Reading past
                // that throws IOException, which the general catch turns into null.
                var maximumFileSize = (long)Math.Ceiling((float)index.Size / bufferSize) * bufferSize;

                while (true)
                {
                    try
                    {
                        int bytesRead;

                        // A new input stream is opened on each pass, so after a password is set
                        // the entry is read again from its start.
                        using (var reader = new BinaryReader(zipFile.GetInputStream(index.ZipFileIndex)))
                        using (var s = new MemoryStream())
                        {
                            do
                            {
                                bytesRead = reader.Read(data, 0, bufferSize);
                                s.Write(data, 0, bytesRead);

                                if (s.Length > maximumFileSize)
                                {
                                    throw new IOException("File size exceeding maximum allowed size");
                                }
                            }
                            while (bytesRead > 0);

                            var result = System.Text.Encoding.UTF8.GetString(s.ToArray());
                            return result;
                        }
                    }
                    catch (ZipException ex)
                    {
                        LogManager.LogDebug(ex);
                        string password = GetZipPasswordFromDialog();
                        zipFile.Password = password;
                        if (string.IsNullOrWhiteSpace(password))
                        {
                            return null;
                        }
                        continue;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                        return null;
                    }
                }
            }
        }


        /// <summary>
        /// Loads the whole zip into a MemoryStream first, then reads the entry through
        /// GetFileInZipStream; a missing file gives null.
        /// </summary>
        public static string GetFileInZipFile(string zipFilename, string internalFilename)
        {
            if (!File.Exists(zipFilename))
            {
                return null;
            }

            Stream fileStream = OpenFileToMemoryStream(zipFilename);
            if (fileStream == null)
            {
                return null;
            }

            return ZipHelper.GetFileInZipStream(fileStream, internalFilename);
        }


        /// <summary>
        /// Returns null for an empty name or a missing file, otherwise a MemoryStream holding the
        /// file's bytes.
        /// </summary>
        private static MemoryStream OpenFileToMemoryStream(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (!File.Exists(fileName))
            {
                return null;
            }

            byte[] byteArray = FileUtils.ReadAllBytes(fileName);
            var output = new MemoryStream();
            output.Write(byteArray, 0, byteArray.Length);
            return output;
        }

		/// <summary>
		/// Extracts every entry of a .zip file into directory, creating folders as needed, and
		/// deletes the zip afterwards when deleteZip is true. Empty arguments or any other
		/// extension give false; the target directory is created before the extension check. A
		/// non-zip error on an entry, including a path outside the directory or an oversized entry,
		/// is logged and returns false without deleting the zip. A blank password answer throws
		/// UserCancelConnectionException.
		/// </summary>
		public static bool UnzipFile(string zipFile, string directory, bool deleteZip = true)
		{
			if (string.IsNullOrEmpty(zipFile))
			{
				return false;
			}

			if (string.IsNullOrEmpty(directory))
			{
				return false;
			}

			FileUtils.CreateDirectory(directory);

		    if (string.Compare(Path.GetExtension(zipFile), ".zip", StringComparison.OrdinalIgnoreCase) != 0)
		        return false;

		    using (var fileStreamIn = File.OpenRead(zipFile))
		    using (var zipInStream = new ZipInputStream(fileStreamIn))
		    {
		        ZipEntry zipEntry;
		        while ((zipEntry = zipInStream.GetNextEntry()) != null)
		        {
		            while (true)
		            {
		                try
		                {
		                    // The path is resolved and checked before any folder or file is
		                    // created, so an entry that resolves outside the directory fails
		                    // before anything is written to disk.
		                    string entryPath = GetEntryPathInDirectory(directory, zipEntry.Name);

		                    FileUtils.CreateDirectory(Path.Combine(directory, Path.GetDirectoryName(zipEntry.Name).NullToEmpty()));

		                    if (zipEntry.IsDirectory)
		                        break;

		                    int bufferSize = 2048;
		                    byte[] buffer = new byte[bufferSize];
		                    // A negative size gets no cap. Otherwise the size is rounded up to
		                    // whole buffers as in GetFileInZipStream, so a 100-byte entry may
		                    // write up to 2048 bytes.
		                    long maximumFileSize = zipEntry.Size < 0 ? long.MaxValue : (long)Math.Ceiling((float)zipEntry.Size / bufferSize) * bufferSize;
		                    using (var outputStream = File.Open(entryPath, FileMode.Create, FileAccess.ReadWrite))
		                    {
		                        int size;
		                        do
		                        {
		                            size = zipInStream.Read(buffer, 0, buffer.Length);
		                            outputStream.Write(buffer, 0, size);
		                            buffer = new byte[bufferSize];

		                            if (outputStream.Length > maximumFileSize)
		                            {
		                                throw new IOException("File size exceeding maximum allowed size");
		                            }
		                        } while (size > 0);
		                        break;
		                    }
		                }
		                catch (ZipException ex)
		                {
		                    LogManager.LogDebug(ex);
		                    string password = GetZipPasswordFromDialog();
		                    // The password stays on the stream and the same entry is retried, so
		                    // later entries are read with it too.
		                    zipInStream.Password = password;
		                    if (string.IsNullOrWhiteSpace(password))
		                    {
		                        throw new UserCancelConnectionException();
		                    }

		                    continue;
		                }
		                catch (Exception ex)
		                {
		                    LogManager.LogSilentError(ex);
		                    return false;
		                }
		            }
		        }

		    }

		    if (deleteZip) File.Delete(zipFile);
			return true;
		}

		/// <summary>
		/// Resolves entryName under directory to a full path and throws IOException unless the
		/// result lies inside that directory or is the directory itself. The prefix gets a trailing
		/// separator so that a sibling such as C:\out2 isn't accepted for C:\out, and an entry like
		/// ..\x.txt that resolves to C:\x.txt is rejected.
		/// </summary>
		private static string GetEntryPathInDirectory(string directory, string entryName)
		{
			string baseDirectory = Path.GetFullPath(directory);
			string basePrefix = baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
				? baseDirectory
				: baseDirectory + Path.DirectorySeparatorChar;
			string entryPath = Path.GetFullPath(Path.Combine(baseDirectory, entryName));

			if (!entryPath.StartsWith(basePrefix, StringComparison.Ordinal)
			    && !string.Equals(entryPath, baseDirectory, StringComparison.Ordinal))
			{
				throw new IOException("Zip entry is outside of the target directory: " + entryName);
			}

			return entryPath;
		}
	}
}
