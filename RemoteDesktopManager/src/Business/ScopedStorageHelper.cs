/*
 * Handles Android file access for two kinds of location. App-private paths under FilesDir are read
 * through System.IO. Content URIs from the Storage Access Framework go through the ContentResolver
 * of the application context. Folder properties build a fixed tree under FilesDir and create
 * missing levels whenever they are read. Uri extension methods call FileExits first and usually
 * fall back to treating the URI text as a local path. Picker helpers build document intents for an
 * ActivityResultLauncher, most I/O failures are logged and returned as null, empty or default
 * results, and GrantUriPermissions persists access to a picked URI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Webkit;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Activity.Result;
using Android.Provider;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using AndroidX.Core.App;
using Daldevel.Protocols;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.Utils.Android;
using Uri = Android.Net.Uri;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ScopedStorageHelper
    {
        /// <summary>
        /// The legacy read and write external storage permissions, listed together so they can be
        /// requested as one set.
        /// </summary>
        public static string[] STORAGE_PERMISSION = { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage };
        public static string[] STORAGE_PERMISSION_33 = { };

        /// <summary>
        /// Captured once when the type is initialized. Every ContentResolver call and FilesDir
        /// lookup below goes through this application context, so none of them needs an Activity.
        /// </summary>
        private static readonly Context context = Application.Context;
        /// <summary>
        /// Compared with Contains against the lowercased scheme, so any scheme that includes this
        /// word counts as shared storage.
        /// </summary>
        private const string CONTENT_SCHEME = "content";

        public static string ApplicationDataRoot => context.FilesDir.AbsolutePath;

        /// <summary>
        /// Each folder getter checks for its directory and creates it on every read, so callers can
        /// write into the returned path at once. Nested getters create parents first; for example,
        /// ApplicationDataUserLogs creates FilesDir/user_data and then FilesDir/user_data/logs.
        /// </summary>
        public static string ApplicationDataTemporaryFolder
        {
            get
            {
                var folder = Path.Combine(ApplicationDataRoot, "temp");

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        public static string ApplicationDataUserFolder
        {
            get
            {
                var folder = Path.Combine(ApplicationDataRoot, "user_data");

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        public static string ApplicationDataUserLogs
        {
            get
            {
                var folder = Path.Combine(ApplicationDataUserFolder, "logs");

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        /// <summary>
        /// Reading this creates user_data, then user_data/migration through MigrationDirectory,
        /// then migration/backup.
        /// </summary>
        public static string BackupMigrationDirectory
        {
            get
            {
                var folder = Path.Combine(MigrationDirectory, "backup"); ;
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        public static string DatasourceMigrationDirectory
        {
            get
            {
                var folder = Path.Combine(MigrationDirectory, "datasource"); ;
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        public static string MigrationDirectory
        {
            get
            {
                var folder = Path.Combine(ApplicationDataUserFolder, "migration");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
        }

        public static string RDPLogsFileName => "daldevel.freerdp.log";

        /// <summary>
        /// Resolving this path creates the logs folder as a side effect, even when no log file is
        /// ever written.
        /// </summary>
        public static string RDPLogsFilePath
        {
            get
            {
                return FileUtils.Combine(ApplicationDataUserLogs, RDPLogsFileName);
            }
        }

        /// <summary>
        /// Launches the create-document picker. The chosen URI comes back only through the callback
        /// registered with the launcher, so this method returns nothing.
        /// </summary>
        public static void CreateAndSelectPublicFileInSharedStorage(ActivityResultLauncher launcher, string @extension = null, string title = null, Uri pickerInitialUri = null)
        {
            launcher.Launch(GetIntentSelectAndCreatePublicFile(@extension, title, pickerInitialUri));
        }

        /// <summary>
        /// Null or empty names fail and show an error unless noMsg is set; noMsg silences only that
        /// message. Strings with a content scheme are parsed and checked through FileExits, and
        /// everything else is treated as a filesystem path.
        /// </summary>
        public static bool ExternalOrInternalFileExits(string filename, bool noMsg = false)
        {
            if (string.IsNullOrEmpty(filename))
            {
                if (!noMsg)
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToOpenTheDocument);
                }

                return false;
            }

            if (IsLocatedInSharedStorage(filename))
            {
                var fileUri = Uri.Parse(filename);
                if (fileUri == null)
                {
                    return false;
                }

                return FileExits(fileUri);
            }

            return System.IO.File.Exists(filename);
        }

        /// <summary>
        /// Converts epoch milliseconds in UTC to local time; for example, 86,400,000 gives
        /// 1970-01-02 00:00 UTC, which is then shifted by the device time zone.
        /// </summary>
        public static DateTime FromUnixTime(long unixTimeMillis)
        {
            DateTime dtDateTime = new DateTime(year: 1970, month: 1, day: 1, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Utc);
            return dtDateTime.AddMilliseconds(unixTimeMillis).ToLocalTime();
        }

        public static string GetFileName(this Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }

            ICursor cursor = null;
            try
            {
                if (IsLocatedInSharedStorage(uri.ToString()))
                {
                    if (!FileExits(uri))
                    {
                        return string.Empty;
                    }

                    cursor = context.ContentResolver.Query(uri, null, null, null, null, null);
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        return cursor.GetString(cursor.GetColumnIndex(OpenableColumns.DisplayName));
                    }
                }
                else
                {
                    var path = uri.Path;
                    var cut = path.LastIndexOf('/');
                    if (cut != -1)
                    {
                        path = path.Substring(cut + 1);
                    }

                    return path;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so the cursor is
                // always closed.
                cursor?.Close();
            }

            return string.Empty;
        }

        /// <summary>
        /// Content URIs are sized through a read-only file descriptor. Otherwise the URI text is
        /// tried as a local path, and 0 is returned when neither exists, so 0 can also mean the
        /// file was not found.
        /// </summary>
        public static long GetFileSize(this Uri uri)
        {
            if (!FileExits(uri))
            {
                if (File.Exists(uri.ToString()))
                {
                    var file = new FileInfo(uri.ToString());
                    return file.Length;
                }

                return 0;
            }
            using (var t = context.ContentResolver.OpenFileDescriptor(uri, "r"))
            {
                return t.StatSize;
            }
        }


        /// <summary>
        /// Falls back to DateTime.Now when FileExits fails, when the query has no row, or when an
        /// exception is logged. Callers therefore cannot tell a real timestamp from the fallback.
        /// </summary>
        public static DateTime GetLastWriteTime(this Uri uri)
        {
            if (!FileExits(uri))
            {
                return DateTime.Now;
            }

            DateTime date = DateTime.Now;
            ICursor cursor = null;
            try
            {
                cursor = context.ContentResolver.Query(uri, null, null, null, null, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    // The last_modified column holds epoch milliseconds, which is why FromUnixTime
                    // is used.
                    date = ScopedStorageHelper.FromUnixTime(cursor.GetLong(cursor.GetColumnIndex("last_modified")));
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
            finally
            {
                cursor?.Close();
            }

            return date;
        }

        /// <summary>
        /// Removes every dot before the lookup, so ".txt" and "txt" both map to text/plain. Returns
        /// null for a null or unknown extension.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            string extType = null;
            if (extension != null)
            {
                extType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.Replace(".",string.Empty));
            }

            return extType;
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it. Falls back to opening the URI
        /// text as a local path, and returns null when nothing is found or opening throws a Java
        /// IOException.
        /// </summary>
        public static Stream GetStreamFromUri(this Uri uri)
        {
            if (!FileExits(uri))
            {
                if (File.Exists(uri.ToString()))
                {
                    return new FileInfo(uri.ToString()).OpenRead();
                }

                return null;
            }

            try
            {
                return context.ContentResolver.OpenInputStream(uri);
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }

            return null;
        }

        /// <summary>
        /// Keeps only the read and write grant bits from the result intent, which is the form
        /// TakePersistableUriPermission accepts, so access to the picked URI survives app and
        /// device restarts. Does nothing when the intent or its data is null.
        /// </summary>
        public static void GrantUriPermissions(Intent data)
        {
            if (data?.Data != null)
            {
                var fFlags = data.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                context.ContentResolver?.TakePersistableUriPermission(data.Data, fFlags);
            }
        }

        public static bool IsLocatedInPrivateStorage(string path)
        {
            // A plain substring test on the path; path must not be null.
            return path.Contains(ScopedStorageHelper.ApplicationDataRoot);
        }

        public static bool IsLocatedInSharedStorage(string fullFileName)
        {
            var uri = Uri.Parse(fullFileName);
            return (uri != null && uri.Scheme != null && uri.Scheme.ToLower().Contains(CONTENT_SCHEME));
        }

        /// <summary>
        /// Checks that the file exists and guesses a MIME type, first from the name and then from
        /// the file contents. It then turns the name into a URI that a viewer can open and starts
        /// an ACTION_VIEW activity. Returns false when the file is missing, no MIME type is found,
        /// or anything throws.
        /// </summary>
        public static bool OpenFile(string fileName)
        {
            try
            {
                if (!ExternalOrInternalFileExits(fileName))
                {
                    return false;
                }

                var mimeType = Java.Net.URLConnection.GuessContentTypeFromName(fileName);

                if (string.IsNullOrEmpty(mimeType))
                {
                    // Second attempt: sniff the leading bytes of fileName, opened as a local file.
                    using (FileStream fsSource = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        mimeType = Java.Net.URLConnection.GuessContentTypeFromStream(fsSource);
                    }
                }


                if (string.IsNullOrEmpty(mimeType))
                {
                    return false;
                }

                Uri contentUri;
                if (IsLocatedInSharedStorage(fileName))
                {
                    contentUri = Uri.Parse(fileName);
                }
                else
                {
                    var file = new Java.IO.File(fileName);
                    // Local files are shared through a FileProvider whose authority is the package
                    // name plus ".fileprovider". This must match the provider declared in the
                    // manifest, or GetUriForFile throws.
                    contentUri = AndroidX.Core.Content.FileProvider.GetUriForFile(Application.Context, Application.Context?.ApplicationInfo?.PackageName + ".fileprovider", file);
                }


                Intent intent = new Intent(Intent.ActionView);
                // Required because the activity is started from the application context rather
                // than from an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                // Lets the receiving viewer read the content or FileProvider URI without holding
                // storage permission itself.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(contentUri, mimeType);

                Application.Context.StartActivity(intent);

                return true;
            }
            catch (Exception e)
            {
                if (OptionManager.Options.Debug)
                {
                    UIService.ShowErrorMessage("Not available in developer mode");
                }

                LogManager.LogError(e);

                return false;
            }
        }

        /// <summary>
        /// Returns the whole content, or null when nothing is found or a Java IOException occurs.
        /// Local paths fall back to File.ReadAllBytes on the URI text.
        /// </summary>
        public static byte[]? ReadAllBytes(this Uri uri, bool readByChunk = false)
        {
            if (!FileExits(uri))
            {
                if (System.IO.File.Exists(uri.ToString()))
                {
                    return System.IO.File.ReadAllBytes(uri.ToString());
                }

                return null;
            }

            byte[]? bytes = null;

            try
            {
                using (var fileStream = context.ContentResolver.OpenInputStream(uri))
                {
                    // A seekable stream is read until its whole length is filled;
                    // readByChunk forces the 32 KB loop instead.
                    if (fileStream.CanSeek && !readByChunk)
                    {
                        // Read may return fewer bytes than requested, so the loop advances offset
                        // until the buffer is full. For example, a 100,000-byte file read as
                        // 65,536 and then 34,464 bytes stops at offset 100,000.
                        bytes = new byte[fileStream.Length];
                        int offset = 0, count;
                        while (offset < bytes.Length && (count = fileStream.Read(bytes, offset, bytes.Length - offset)) > 0)
                        {
                            offset += count;
                        }
                    }
                    else
                    {
                        int read;
                        // A 32,768-byte buffer is appended into a MemoryStream until Read returns
                        // 0. This path is used for streams that cannot seek or when readByChunk is
                        // set.
                        var buffer = new byte[0x8000];
                        using (var ms = new MemoryStream())
                        {
                            while (true)
                            {
                                read = fileStream.Read(buffer, 0, buffer.Length);
                                if (read <= 0)
                                {
                                    bytes = ms.ToArray();
                                    break;
                                }
                                ms.Write(buffer, 0, read);
                            }
                        }
                    }

                }
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }

            return bytes;
        }

        /// <summary>
        /// Unlike ReadAllBytes, there is no local-path fallback here. Splitting on "\n" drops empty
        /// segments, so "a\n\nb" gives [a, b], while CRLF text keeps a trailing '\r' on each line.
        /// </summary>
        public static string[]? ReadAllLines(this Uri uri)
        {
            if (!FileExits(uri))
            {
                return null;
            }

            return uri.ReadAllTextFromUri()?.Split("\n", StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// StreamReader honours a byte order mark and otherwise reads UTF-8. Returns null when
        /// FileExits fails or a Java IOException is thrown.
        /// </summary>
        public static string ReadAllTextFromUri(this Uri uri)
        {
            if (!FileExits(uri))
            {
                return null;
            }

            try
            {
                using (var fileStream = context.ContentResolver.OpenInputStream(uri))
                using (var streamReader = new StreamReader(fileStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }

            return null;
        }

        /// <summary>
        /// Returns silently on null arguments or when serialization yields an empty string.
        /// Otherwise it writes the text as UTF-8 through WriteAllText, which opens the URI through
        /// the ContentResolver.
        /// </summary>
        public static void SaveObjectToUri(Uri fileName, object value)
        {
            if (value == null || fileName == null)
            {
                return;
            }

            var str = SerializationManager.SaveObjectToString(value);
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            WriteAllText(fileName, str);
        }

        /// <summary>
        /// Launches the open-document picker; the selected URIs arrive through the launcher's
        /// registered callback.
        /// </summary>
        public static void SelectPublicFileInSharedStorage(ActivityResultLauncher launcher, Uri uriToLoad = null, string[] extensions = null)
        {
            launcher.Launch(GetIntentSelectPublicFile(uriToLoad, extensions));
        }

        /// <summary>
        /// Content URIs are written through a file descriptor in "wt" mode; other URIs are treated
        /// as local paths and overwritten.
        /// </summary>
        public static void WriteAllBytes(this Uri fileUri, byte[] data, bool writeAsChunk = false)
        {
            try
            {
                // Mode "wt" truncates first, so shorter data leaves no stale bytes from the
                // previous content.
                if (IsLocatedInSharedStorage(fileUri.ToString()))
                {
                    using (var pfd = context.ContentResolver.OpenFileDescriptor(fileUri, "wt"))
                    {
                        using (var fileOutputStream = new Java.IO.FileOutputStream(pfd.FileDescriptor))
                        {
                            if (writeAsChunk)
                            {
                                WriteAsChunk(data, (buffer, bytesRead) => fileOutputStream.Write(buffer, 0, bytesRead));
                            }
                            else
                            {
                                fileOutputStream.Write(data);
                            }

                        }
                    }
                }
                else
                {
                    if (writeAsChunk)
                    {
                        using (var fs = new FileStream(fileUri.ToString(), FileMode.Create))
                        {
                            WriteAsChunk(data, (buffer, bytesRead) => fs.Write(buffer, 0, bytesRead));
                        }
                    }
                    else
                    {
                        System.IO.File.WriteAllBytes(fileUri.ToString(), data);
                    }
                }
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Feeds data to writeAction in 32,768-byte slices from a shared buffer; for example,
        /// 70,000 bytes produce writes of 32,768, 32,768 and 4,464. writeAction must consume the
        /// buffer before it returns.
        /// </summary>
        private static void WriteAsChunk(byte[] data, Action<byte[], int> writeAction)
        {
            int bytesRead;
            byte[] buffer = new byte[0x8000];

            using (var ms = new MemoryStream(data))
            {
                while ((bytesRead = ms.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writeAction(buffer, bytesRead);
                }
            }
        }

        /// <summary>
        /// The caller owns the returned stream, and closing it also closes the file descriptor.
        /// Mode "w" requests write access without the explicit truncation of "wt". Returns null on
        /// a Java IOException.
        /// </summary>
        public static Java.IO.FileOutputStream? GetFileOutputStream(this Uri fileUri)
        {
            try
            {
                var pfd = context.ContentResolver.OpenFileDescriptor(fileUri, "w");
                return new ParcelFileDescriptor.AutoCloseOutputStream(pfd);
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }

            return null;
        }

        /// <summary>
        /// Joins the lines with a single separator and no trailing one; for example, [a, b] with
        /// '\n' writes "a\nb". The text is written as UTF-8 without a byte order mark, and the
        /// target is truncated first.
        /// </summary>
        public static void WriteAllLines(this Uri fileUri, string[] content, char separator)
        {
            try
            {
                using (var pfd = context.ContentResolver.OpenFileDescriptor(fileUri, "wt"))
                {
                    using (var fileOutputStream = new Java.IO.FileOutputStream(pfd.FileDescriptor))
                    {
                        fileOutputStream.Write(System.Text.Encoding.UTF8.GetBytes(string.Join(separator, content)));
                    }
                }
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Replaces the URI's content with the UTF-8 bytes of content; Java IOExceptions are logged
        /// and swallowed.
        /// </summary>
        public static void WriteAllText(this Uri fileUri, string content)
        {
            try
            {
                using (var pfd = context.ContentResolver.OpenFileDescriptor(fileUri, "wt"))
                {
                    using (var fileOutputStream = new Java.IO.FileOutputStream(pfd.FileDescriptor))
                    {
                        fileOutputStream.Write(System.Text.Encoding.UTF8.GetBytes(content));
                    }
                }
            }
            catch (Java.IO.IOException e)
            {
                LogManager.LogError(e);
            }
        }

        private static Intent GetIntentSelectAndCreatePublicFile(string @extension = null, string title = null, Uri pickerInitialUri = null)
        {
            Intent intent = new Intent(Intent.ActionCreateDocument);
            intent.AddCategory(Intent.CategoryOpenable);


            if (extension == null)
            {
                intent.SetType("*/*");
            }
            else
            {
                string extType = GetMimeType(extension);
                intent.SetType(string.IsNullOrEmpty(extType) ? "*/*" : extType);
            }

            intent.PutExtra(Intent.ExtraTitle, title);

            if (pickerInitialUri != null)
            {
                intent.PutExtra(DocumentsContract.ExtraInitialUri, pickerInitialUri);
            }
            intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantPersistableUriPermission);

            return intent;
        }

        private static Intent GetIntentSelectPublicFile(Uri uriToLoad = null, string[] extensions = null)
        {
            Intent intent = new Intent(Intent.ActionOpenDocument);
            intent.AddCategory(Intent.CategoryOpenable);


            if (extensions == null || extensions.Contains(".rdm") || extensions.Contains(".pvm"))
            {
                intent.SetType("*/*");
            }
            else if (extensions.Length == 1)
            {
                var extType = GetMimeType(extensions.FirstOrDefault());
                intent.SetType(string.IsNullOrEmpty(extType) ? "*/*" : extType);
            }
            else
            {
                List<string> extensionsType = new List<string>();
                foreach (var ext in extensions)
                {
                    // Unknown extensions add null entries to the MIME list.
                    extensionsType.Add(GetMimeType(ext));
                }

                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                intent.SetType("*/*");
                intent.PutExtra(Intent.ExtraMimeTypes, extensionsType.ToArray());
            }


            if (uriToLoad != null)
            {
                intent.PutExtra(DocumentsContract.ExtraInitialUri, uriToLoad);
            }

            return intent;
        }
    }
}
