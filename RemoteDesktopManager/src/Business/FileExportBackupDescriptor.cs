/*
 * Stores backups of a data source's connections as files under a configured directory. New backups
 * go into a per-data-source ID folder and a timestamped subfolder: CreateBackupFile picks a free
 * path and UpdateBackupHistory writes the serialized history there. Listing combines legacy files
 * found directly in the backup directory with every backup file under the ID folder. Reading a
 * file tries the current history format first, then the older save-info format, and finally a raw
 * RDM export, which is rewritten into the new layout and the old file deleted. Payloads are
 * encrypted with the master key when one is set and are otherwise stored as UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// File-system backup destination; every path, file name and key it uses comes from the
    /// inherited DataSource.
    /// </summary>
    public class FileExportBackupDescriptor : BackupDescriptor
    {
        /// <summary>
        /// GetFileName appends this to every backup file name, and the listing of the ID folder
        /// uses it as the search pattern "*.rdm".
        /// </summary>
        public static readonly string BackupExtension = ".rdm";

        public FileExportBackupDescriptor() : base(BackupConnectionType.File)
        {
            Name = BusinessResources.BackupConnectionType_File;
        }

        public override string DestinationName
        {
            get
            {
                // Returns empty rather than a partial path when either setting is missing.
                if (string.IsNullOrEmpty(DataSource.BackupFileName) || string.IsNullOrEmpty(DataSource.BackupDirectory)) return string.Empty;

                // Variables are not resolved here: directory "D:\Backups", ID string "abc" and
                // file name "daily" give D:\Backups\abc\daily.rdm after illegal characters are
                // trimmed; the timestamp folder added by CreateBackupFile is not part of it.
                return FileUtils.Combine(GetDirectoryName(FileUtils.Combine(DataSource.BackupDirectory, DataSource.IDString)), GetFileName(DataSource.BackupFileName));
            }
        }

        public override bool IsConfigured
        {
            get
            {
                // Variables are resolved before checking, so a setting that expands to empty
                // counts as unconfigured.
                string file = ReplaceVariables(DataSource.BackupFileName);
                string directory = ReplaceVariables(DataSource.BackupDirectory);

                if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(directory)) return false;

                // Only the directory's existence is checked; unlike ValidateDataSource, the file
                // name and master key are not.
                return Directory.Exists(Path.GetFullPath(directory));
            }
        }

        private string Destination
        {
            // Root folder for both legacy files and the ID folder, with variables resolved and
            // illegal path characters trimmed; empty when either setting is missing, so the later
            // Directory.Exists checks fail.
            get => string.IsNullOrEmpty(DataSource.BackupFileName) || string.IsNullOrEmpty(DataSource.BackupDirectory) ? string.Empty : GetDirectoryName(DataSource.BackupDirectory, true);
        }

        private static string FixupDirectoryName(string name)
        {
            name = FileUtils.TrimIllegalPathChars(name);
            return name;
        }

        private static string FixupFileName(string name)
        {
            // Slashes become dashes so a file name cannot create subfolders, e.g. "daily/prod"
            // becomes "daily-prod" before other illegal characters are trimmed.
            name = name.Replace("\\", "-");
            name = name.Replace("/", "-");
            name = FileUtils.TrimIllegalChars(name);
            return name;
        }

        private static string GetDirectoryName(string directory, bool resolve = false)
        {
            // Without resolve the raw text is used with null mapped to empty; with resolve the
            // argument goes through ReplaceVariables.
            string directoryName = StringUtils.NullToEmpty(directory);

            if (resolve)
            {
                directoryName = ReplaceVariables(directory);
            }

            directoryName = FixupDirectoryName(directoryName);
            return directoryName;
        }

        private static string GetFileName(string backupFileName, bool resolve = false)
        {
            string fileName = StringUtils.NullToEmpty(backupFileName);

            if (resolve)
            {
                fileName = ReplaceVariables(backupFileName);
            }

            fileName = FixupFileName(fileName);
            // The extension is always appended, so "daily" becomes "daily.rdm"; the legacy listing
            // uses this exact name as its search pattern.
            return fileName + BackupExtension;
        }

        private static FileSaveBackupInfo GetSaveBackupInfoFromFile(string backupFile)
        {
            // Reads the older save-info format; any failure gives null so the caller can try the
            // next format.
            try
            {
                FileSaveBackupInfo result = (FileSaveBackupInfo)SerializationManager.LoadObjectFromFile(backupFile, typeof(FileSaveBackupInfo));
                // Records where the object was read from so UpdateBackupHistory writes back to the
                // same file.
                result.Path = backupFile;

                return result;
            }
            catch
            {
                return null;
            }
        }

        private static string ReplaceVariables(string value)
        {
            return VariableManager.FormatGlobal(value);
        }

        private static RDMOSaveBackupResult UpdateBackupHistory(FileBackupHistory backupHistory)
        {
            // Overwrites the whole file at backupHistory.Path; new saves, note and star edits, and
            // format conversions all go through here.
            try
            {
                string jsonContent = SerializationManager.SaveObjectToString(backupHistory);
                File.WriteAllText(backupHistory.Path, jsonContent);
            }
            catch (Exception exception)
            {
                // The error is shown to the user and also returned as Error so callers can stop.
                UIManager.ShowErrorDetailMessage(exception.Message);
                return RDMOSaveBackupResult.Error;
            }

            return RDMOSaveBackupResult.Success;
        }

        private string CreateBackupFile(DateTime date, string fileName, bool resolve)
        {
            // The folder name uses local time in the form MM-dd-yyyy_HH-mm-ss, so backups taken in
            // the same second share a folder.
            DateTime localTime = date.ToLocalTime();

            string directoryName = Path.Combine(Destination, DataSource.IDString, localTime.ToString("MM-dd-yyyy_HH-mm-ss"));
            string file = GetFileName(fileName, resolve);

            // Creates the ID and timestamp folders when needed; an existing folder is accepted.
            Directory.CreateDirectory(directoryName);

            var path = Path.Combine(directoryName, file);

            // On a collision, "daily.rdm" is followed by "daily (1).rdm", "daily (2).rdm" and so
            // on; the counter is added to the unresolved name, which is then resolved and fixed up
            // again.
            int copyNumber = 1;

            while (File.Exists(path))
            {
                file = GetFileName($"{fileName} ({copyNumber++})", resolve);
                path = Path.Combine(directoryName, file);
            }

            // Only chooses the path; nothing is written until UpdateBackupHistory runs.
            return path;
        }

        /// <summary>
        /// Loads a backup file of any known format, converting older formats to the current one as
        /// a side effect; returns null when no format can be read.
        /// </summary>
        private FileBackupHistory GetBackupHistoryFromFile(string backupFile)
        {
            try
            {
                FileBackupHistory result = (FileBackupHistory)SerializationManager.LoadObjectFromFile(backupFile, typeof(FileBackupHistory));
                result.Path = backupFile;

                return result;
            }
            catch
            {
                // The current format failed, so older formats are tried in turn.
                FileBackupHistory backupHistory;
                var saveBackupInfo = GetSaveBackupInfoFromFile(backupFile);
                if (saveBackupInfo != null)
                {
                    // Wraps the old save info in the current history type at the same path and
                    // rewrites it in place; the converted object is returned even if the rewrite
                    // fails.
                    backupHistory = new FileBackupHistory(saveBackupInfo, saveBackupInfo.Path, saveBackupInfo.ProtectedData);
                    UpdateBackupHistory(backupHistory);
                }
                else
                {
                    // Last resort: treat the file as an RDM export. FileInfo is taken before the
                    // file is deleted, so its creation time becomes the backup date.
                    FileInfo fileInfo = new FileInfo(backupFile);

                    Connection[] connections;
                    int count;
                    try
                    {
                        // Null connections or any exception means the file is not a readable
                        // backup, and null is returned.
                        connections = ImportExportManager.DeserializeRDMFile(backupFile, null).Connections;
                        if (connections == null)
                        {
                            return null;
                        }
                        count = connections.Length;
                    }
                    catch
                    {
                        return null;
                    }


                    // The connections are re-serialized and protected with the data source's
                    // master key, like any new backup.
                    string jsonContent = SerializationManager.SaveObjectToString(connections);

                    backupHistory = new FileBackupHistory
                    {
                        UtcDate = fileInfo.CreationTimeUtc,
                        MachineName = EnvironmentUtils.MachineName,
                        UserName = EnvironmentUtils.UserName,
                        ProtectedData = ProtectBackup(jsonContent, DataSource.BackupMasterkey),
                        Note = string.Empty,
                        Star = false,
                        EntryCount = count,
                    };

                    // Moves the backup into the new layout: ID folder, timestamp from the file's
                    // creation time, and the original name without extension, taken literally with
                    // no variable resolution.
                    backupHistory.Path = CreateBackupFile(backupHistory.UtcDate, FileUtils.GetFileNameWithoutExtension(backupFile), false);

                    if (UpdateBackupHistory(backupHistory) != RDMOSaveBackupResult.Success)
                    {
                        return null;
                    }

                    // The original is deleted only after the new file was written, so a failed
                    // write leaves the old file in place.
                    File.Delete(backupFile);
                }

                return backupHistory;
            }
        }

        /// <summary>
        /// Legacy layout: files directly in Destination named exactly like the resolved configured
        /// name plus .rdm, with no subfolders. Each file is read, and possibly converted, only when
        /// its Lazy value is first requested.
        /// </summary>
        private Lazy<BackupHistory>[] GetBackupHistoryLegacyLazy()
        {
            string destination = Destination;

            if (!Directory.Exists(destination))
            {
                return Array.Empty<Lazy<BackupHistory>>();
            }

            return Directory.GetFiles(destination, GetFileName(DataSource.BackupFileName, true), SearchOption.TopDirectoryOnly).Select(file => new Lazy<BackupHistory>(() => GetBackupHistoryFromFile(file))).ToArray();
        }

        private FileBackupHistory[] GetBackupHistoryLegacy()
        {
            string destination = Destination;
            var histories = new List<FileBackupHistory>();

            if (!Directory.Exists(destination))
            {
                return Array.Empty<FileBackupHistory>();
            }

            // Loads every legacy file at once and drops those that could not be read.
            var backupHistories = from backupHistory in Directory.GetFiles(destination, GetFileName(DataSource.BackupFileName, true), SearchOption.TopDirectoryOnly).Select(GetBackupHistoryFromFile)
                                  where backupHistory != null
                                  select backupHistory;
            histories.AddRange(backupHistories);


            return histories.ToArray();
        }

        public override bool CanDoBackup()
        {
            // Uses the same checks as ValidateDataSource, so a failing check also shows its
            // validation message.
            return ValidateDataSource();
        }

        public override RDMODeleteResult DeleteBackupHistory(BackupHistory backupHistory)
        {
            // Histories of other descriptor types are not handled here; Unknown is returned and
            // nothing is deleted.
            if (backupHistory is not FileBackupHistory backup) return RDMODeleteResult.Unknown;

            try
            {
                File.Delete(backup.Path);
            }
            catch
            {
                return RDMODeleteResult.Error;
            }

            // Removes the backup's timestamp folder once it has no files left, but never
            // Destination itself, where legacy files sit; the ID folder is left in place.
            var parentDirectory = Directory.GetParent(backup.Path);
            if (parentDirectory?.FullName != this.Destination && parentDirectory?.GetFiles("*", SearchOption.AllDirectories).Length == 0)
            {
                parentDirectory.Delete();
            }

            return RDMODeleteResult.Success;
        }

        public override Lazy<BackupHistory>[] GetBackupHistoryLazy()
        {
            // Lazy entries for legacy files plus every .rdm file at any depth under the ID folder.
            string directory = FileUtils.Combine(Destination, DataSource.IDString);
            var result = GetBackupHistoryLegacyLazy().ToList();

            if (!Directory.Exists(directory))
            {
                return result.ToArray();
            }

            var directoryInfo = new DirectoryInfo(directory);
            // Both lists are built before any Lazy value runs, so legacy files converted later
            // into the ID folder are not listed twice. A Lazy value is null for an unreadable
            // file.
            var dataSourceBackups = directoryInfo.GetFiles($"*{BackupExtension}", SearchOption.AllDirectories)
                .Select(@file => new Lazy<BackupHistory>(() => GetBackupHistoryFromFile(@file.FullName))).ToArray();

            result.AddRange(dataSourceBackups);

            return result.ToArray();
        }

        public override FileBackupHistory[] GetBackupHistory()
        {
            string directory = FileUtils.Combine(Destination, DataSource.IDString);
            var result = GetBackupHistoryLegacy().ToList();

            if (!Directory.Exists(directory))
            {
                return result.ToArray();
            }

            // GetBackupHistoryLegacy may already have converted legacy files into the ID folder,
            // so paths already in the result are skipped, compared as full paths ignoring case,
            // and each backup appears once.
            FileBackupHistory[] dataSourceBackups = Directory.GetFiles(directory, $"*{BackupExtension}", SearchOption.AllDirectories).Where(file => !result.Any(history => string.Equals(Path.GetFullPath(history.Path), Path.GetFullPath(file), StringComparison.OrdinalIgnoreCase))).Select(GetBackupHistoryFromFile).Where(history => history != null).ToArray();

            result.AddRange(dataSourceBackups);

            return result.ToArray();
        }

        public override bool ImportFrom(BackupDescriptor fromDescriptor)
        {
            BackupHistory[] backupHistories = fromDescriptor.GetBackupHistory();

            // Item1 is true on cancel; Item2 is the index of the other button: 0 migrates all, 1
            // only starred backups, 2 only those from the last month.
            var choice = UIService.ShowXYZCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.ServerBackup), MsgResources.WhichBackupsDoYouWantToMigrate, UIResources.lblCancel, UIResources.lblAll, UIResources.lblFavoritesOnly, UIResources.lblLastMonth);

            if (choice.Item1)
            {
                return false;
            }

            var onlyFavorites = false;
            var onlyLast30Days = false;

            switch (choice.Item2)
            {
                case 0:
                    break;
                case 1:
                    onlyFavorites = true;
                    break;
                case 2:
                    onlyLast30Days = true;
                    break;
                default: return false;
            }

            int success = 0; //won't be incremented if error
            int total = 0;
            bool sentError = false;
            List<BackupHistory> backupToDelete;

            try
            {
                UIManager.ShowWaitProgress(MsgResources.ProcessingMigration);
                backupToDelete = new List<BackupHistory>();

                foreach (BackupHistory item in backupHistories)
                {
                    if (onlyFavorites && !item.Star)
                    {
                        continue;
                    }

                    // The cutoff is one calendar month before now.
                    if (onlyLast30Days && item.UtcDate < DateTime.Now.AddMonths(-1))
                    {
                        continue;
                    }

                    // total counts every backup that passes the filters and feeds the final "X of
                    // Y" message.
                    total++;

                    try
                    {
                        // Once the user has chosen to skip errors, Restore is told not to prompt
                        // for the master key, and failed items are then skipped without asking.
                        Connection[] connections = fromDescriptor.Restore(item, !sentError);

                        if (!sentError && connections == null)
                        {
                            // On a failure the user picks index 0 to go on with the next backup, 1
                            // to abort, or 2 to skip this and all later failures.
                            var choice2 = UIService.ShowXYZCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.BackupHistory), string.Format(MsgResources.FailedToMigrateBackupXDoYouWantToContinue, item.IDString), UIResources.lblCancel, UIResources.lblYes, UIResources.lblNo, UIResources.lblSkipErrors);

                            if (choice2.Item1)
                            {
                                return false;
                            }

                            switch (choice2.Item2)
                            {
                                case 0:
                                    continue;
                                case 1:
                                    return false;
                                case 2:
                                    sentError = true;
                                    continue;
                                default:
                                    return false;
                            }
                        }

                        // Reached only after skip-errors was chosen.
                        if (connections == null)
                        {
                            continue;
                        }

                        FileBackupHistory fileBackupHistory = null;
                        // Only RDMOBackupHistory items are converted; any other history type
                        // leaves fileBackupHistory null and ends the migration with false.
                        if (item is RDMOBackupHistory rdmoBackupHistory)
                        {
                            var newIetm = new SaveBackupInfo
                            {
                                EntryCount = rdmoBackupHistory.EntryCount,
                                ItemCount = rdmoBackupHistory.ItemCount,
                                MachineName = rdmoBackupHistory.MachineName,
                                UserName = rdmoBackupHistory.UserName,
                                Star = rdmoBackupHistory.Star,
                                UnknownProperties = rdmoBackupHistory.UnknownProperties,
                                ManualBackup = rdmoBackupHistory.ManualBackup,
                                UtcDate = rdmoBackupHistory.UtcDate,
                            };

                            // The copy goes under the ID folder, timestamped from the original
                            // UtcDate, and its payload is protected with this data source's master
                            // key.
                            fileBackupHistory = new FileBackupHistory(newIetm, CreateBackupFile(newIetm.UtcDate, DataSource.BackupFileName, true), ProtectBackup(SerializationManager.SaveObjectToString(connections), DataSource.BackupMasterkey))
                            {
                                Note = rdmoBackupHistory.Note,
                            };
                        }


                        if (fileBackupHistory == null)
                        {
                            return false;
                        }

                        if (UpdateBackupHistory(fileBackupHistory) != RDMOSaveBackupResult.Success)
                        {
                            return false;
                        }

                        // Source deletions wait until the loop ends, so an early return leaves
                        // every source backup in place, including ones already copied.
                        backupToDelete.Add(item);

                        success++;
                    }
                    catch (Exception e)
                    {
                        // An exception on one item is shown and the loop continues without
                        // counting it as a success.
                        UIManager.ShowErrorMessage(e.Message);
                    }
                }

                foreach (var backupHistory in backupToDelete)
                {
                    fromDescriptor.DeleteBackupHistory(backupHistory);
                }
            }
            finally
            {
                // Runs on early returns too; it reports successes out of total, or that no backups
                // were found when nothing passed the filters.
                UIManager.HideWaitProgress();
                if (total > 0)
                {
                    UIManager.ShowMessage(string.Format(MsgResources.XOfYBackupsMigrated, success.ToString(), total.ToString()));
                }
                else
                {
                    UIManager.ShowMessage(MsgResources.NoBackupsFound);
                }
            }

            return true;
        }

        public override byte[] ProtectBackup(string data, string masterKey)
        {
            // With a key, the Base64 text from EncryptWithSalt is decoded and stored as raw bytes;
            // without one, the plain text is stored as UTF-8. UnProtectBackup reverses both forms.
            return !string.IsNullOrEmpty(masterKey) ? Convert.FromBase64String(Managers.EncryptionManager.EncryptWithSalt(data, masterKey, GuidExtensions.EmptyGuidString)) : System.Text.Encoding.UTF8.GetBytes(data);
        }

        public override Connection[] Restore(BackupHistory backupHistory, bool promptInvalidMasterKey = true)
        {
            if (backupHistory is not FileBackupHistory)
            {
                return null;
            }

            FileBackupHistory history = (FileBackupHistory)backupHistory;

            // The key comes from BackupManager.GetBackupPassword, and the payload is read as a
            // Connection array; a different type gives null through the as-cast.
            return SerializationManager.LoadObjectFromBytes(UnProtectBackup(history.ProtectedData, BackupManager.GetBackupPassword(DataSource), promptInvalidMasterKey), typeof(Connection[])) as Connection[];
        }

        public override RDMOSaveBackupResult SaveBackupHistoryNote(BackupHistory backupHistory, string note)
        {
            if (backupHistory is not FileBackupHistory)
            {
                return RDMOSaveBackupResult.Error;
            }

            FileBackupHistory history = (FileBackupHistory)backupHistory;

            // The passed object is changed first and its file rewritten after; if the write fails,
            // the in-memory note stays changed.
            history.Note = note;

            return UpdateBackupHistory(history);
        }

        public override RDMOSaveBackupResult SaveBackupInfo(SaveBackupInfo backupInfo, byte[] protectedData)
        {
            // The path is chosen outside the try, so an error while creating the folders reaches
            // the caller instead of becoming Error.
            var path = CreateBackupFile(backupInfo.UtcDate, DataSource.BackupFileName, true);

            try
            {
                return UpdateBackupHistory(new FileBackupHistory(backupInfo, path, protectedData));
            }
            catch
            {
                return RDMOSaveBackupResult.Error;
            }
        }

        public override RDMOSaveBackupResult StarBackupHistory(BackupHistory backupHistory, bool star)
        {
            if (backupHistory is not FileBackupHistory)
            {
                return RDMOSaveBackupResult.Error;
            }

            FileBackupHistory history = (FileBackupHistory)backupHistory;

            history.Star = star;

            return UpdateBackupHistory(history);
        }

        public override byte[] UnProtectBackup(byte[] protectedData, string masterKey, bool promptInvalidMasterKey = true)
        {
            // Repeats decryption with each new key the user enters until it succeeds or the user
            // gives up.
            while (true)
            {
                byte[] result;
                try
                {
                    // An empty key returns the bytes unchanged, matching the unencrypted form
                    // written by ProtectBackup.
                    result = string.IsNullOrEmpty(masterKey) ? protectedData : System.Text.Encoding.UTF8.GetBytes(Managers.EncryptionManager.DecryptWithSalt(Convert.ToBase64String(protectedData), masterKey, GuidExtensions.EmptyGuidString));
                }
                catch
                {
                    if (!promptInvalidMasterKey)
                    {
                        // Without prompting, a failed decryption returns null.
                        return null;
                    }

                    UIManager.ShowErrorMessage(MsgResources.UnableToDecryptTheDataPleaseMakeSureYouAreUsingTheRightMasterkey);

                    // An empty answer returns an empty array, which differs from the null returned
                    // when prompting is off.
                    masterKey = UIService.ShowLoginPassword(UIResources.gbDataSourceBackup, ConnectionManager.DataSource.ImageLarge, UIResources.lblMasterKey);

                    if (string.IsNullOrEmpty(masterKey))
                    {
                        return Array.Empty<byte>();
                    }

                    continue;
                }

                return result;
            }
        }
        /// <summary>
        /// Stops at the first failed check and shows its message. The checks in order: file name
        /// set, directory set, resolved directory exists, resolved file name valid, master key set;
        /// unlike IsConfigured, a master key is required.
        /// </summary>
        public override bool ValidateDataSource()
        {
            BaseConnectionDataSource dataSource = this.DataSource;

            if (string.IsNullOrEmpty(dataSource.BackupFileName))
            {
                UIManager.ShowValidationMessage(MsgResources.BackupFileNameIsInvalid);
                return false;
            }

            if (string.IsNullOrEmpty(dataSource.BackupDirectory))
            {
                UIManager.ShowValidationMessage(MsgResources.BackupDestinationDoesNotExist);
                return false;
            }

            // Checks resolved values, so the variables must expand to an existing directory and a
            // valid file name.
            string directory = GetDirectoryName(dataSource.BackupDirectory, true);
            string file = GetFileName(dataSource.BackupFileName, true);

            if (!Directory.Exists(directory))
            {
                UIManager.ShowValidationMessage($"{MsgResources.BackupDestinationDoesNotExist}\r\n\r\n{directory}");
                return false;
            }

            if (!FileUtils.IsFilePathValid(file))
            {
                UIManager.ShowValidationMessage($"{MsgResources.BackupFileNameIsInvalid}\r\n\r\n{file}");
                return false;
            }

            if (string.IsNullOrEmpty(dataSource.BackupMasterkey))
            {
                UIManager.ShowValidationMessage(MsgResources.BackupMasterkeyIsEmpty);
                return false;
            }

            return true;
        }
    }
}
