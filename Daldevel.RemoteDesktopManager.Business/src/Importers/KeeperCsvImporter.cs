/*
 * Reads a headerless positional CSV, from a file or a string, into Connection objects. Each row is
 * parsed by position into a KeeperImportRecord, and rows without content are skipped. The
 * remaining records go to KeeperConnectionBuilder.BuildSimple together with baseGroup. Load
 * failures are reported through the context and return an empty array, while a failure on one row
 * is logged and counted without stopping the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    // The Keeper Password Manager CSV is a positional format with no header row.
    // Columns: Folder, Title, Login, Password, Login URL, Notes, Shared Folder, and optionally Label/Value pairs.
    // After the 7th column custom fields are stored as Label,Value pairs descending along the row.
    public sealed class KeeperCsvImporter
    {
        private const int CustomFieldStartIndex = 7;
        private const int FolderIndex = 0;
        private const int LoginIndex = 2;
        private const int NotesIndex = 5;
        private const int PasswordIndex = 3;
        private const int SharedFolderIndex = 6;
        private const int TitleIndex = 1;
        private const int UrlIndex = 4;

        private readonly ICsvPasswordImporterExecutionContext context;

        public KeeperCsvImporter(ICsvPasswordImporterExecutionContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Counters for the latest Import or ImportContent call; ParseCount counts built
        /// connections, which can exceed the number of rows when a record builds several.
        /// </summary>
        public int ErrorCount { get; private set; }

        public int ParseCount { get; private set; }

        public int SkipCount { get; private set; }

        /// <summary>
        /// If loading reports a message it is shown as is; otherwise the generic message is shown.
        /// Either way nothing is imported.
        /// </summary>
        public Connection[] Import(string fileName, string baseGroup)
        {
            var (csv, exceptionMessage) = Csv.LoadFromFile(fileName, hasHeader: false);

            if (!string.IsNullOrEmpty(exceptionMessage) || csv == null)
            {
                context.ShowErrorMessage(string.IsNullOrEmpty(exceptionMessage)
                    ? MsgResources.UnableToLoadTheData
                    : exceptionMessage);
                return Array.Empty<Connection>();
            }

            return ImportCsv(csv, baseGroup);
        }

        /// <summary>
        /// Any exception while parsing the text is logged, replaced by the generic message, and
        /// yields an empty array; errors on single rows are handled inside ImportCsv instead.
        /// </summary>
        public Connection[] ImportContent(string csvContent, string baseGroup)
        {
            try
            {
                var csv = Csv.LoadFromString(csvContent, hasHeader: false);
                return ImportCsv(csv, baseGroup);
            }
            catch (Exception ex)
            {
                context.LogSilentError(ex);
                context.ShowErrorMessage(MsgResources.UnableToLoadTheData);
                return Array.Empty<Connection>();
            }
        }

        /// <summary>
        /// Missing trailing columns and empty cells both yield fallback, so short rows parse
        /// without index errors.
        /// </summary>
        private static string Get(string[] values, int index, string fallback = "")
        {
            if (index >= values.Length || string.IsNullOrEmpty(values[index]))
                return fallback;
            return values[index];
        }

        /// <summary>
        /// A row is empty only when every content field is missing and the title fell back to
        /// "Unnamed". Folders are not checked, so a row naming only a folder is skipped, as is one
        /// whose title is literally "Unnamed" with nothing else.
        /// </summary>
        private static bool IsEmptyRow(KeeperImportRecord record)
        {
            return string.IsNullOrEmpty(record.Login)
                && string.IsNullOrEmpty(record.Password)
                && string.IsNullOrEmpty(record.Url)
                && string.IsNullOrEmpty(record.Notes)
                && string.IsNullOrEmpty(record.Totp)
                && record.CustomFields.Count == 0
                && record.Title == "Unnamed";
        }

        private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;

        private static KeeperImportRecord ParseRow(string[] values)
        {
            // Only the title gets a non-null default; the other fields become null when missing or
            // empty.
            var record = new KeeperImportRecord
            {
                Title = Get(values, 1, "Unnamed"),
                Login = NullIfEmpty(Get(values, 2)),
                Password = NullIfEmpty(Get(values, 3)),
                Url = NullIfEmpty(Get(values, 4)),
                Notes = NullIfEmpty(Get(values, 5)),
            };

            // Folder and shared folder both become groups; a name present in both is added once.
            foreach (var g in new[] { Get(values, 0), Get(values, 6) })
            {
                if (!string.IsNullOrEmpty(g) && !record.Groups.Contains(g))
                    record.Groups.Add(g);
            }

            // Pairs start at index 7 and need both cells present: with 10 values the loop reads
            // only (7,8), and the lone cell at 9 is dropped.
            for (int i = 7; i + 1 < values.Length; i += 2)
            {
                var label = values[i].Trim();
                var value = values[i + 1].Trim();
                if (string.IsNullOrEmpty(label) && string.IsNullOrEmpty(value))
                    continue;

                // An otpauth URI becomes the TOTP whatever its label. Only the first one is kept;
                // later ones are neither stored nor turned into custom fields. Pairs missing a
                // label or a value are dropped.
                if (value.StartsWith("otpauth://", StringComparison.OrdinalIgnoreCase))
                {
                    record.Totp ??= value;
                }
                else if (!string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(value))
                {
                    record.AddCustomField(label, value, false);
                }
            }

            return record;
        }

        private Connection[] ImportCsv(Csv csv, string baseGroup)
        {
            // Counters restart on each import, so they describe only the latest call.
            ErrorCount = 0;
            ParseCount = 0;
            SkipCount = 0;

            var connections = new List<Connection>();
            foreach (var row in csv.Rows)
            {
                try
                {
                    var record = ParseRow(row.Values);
                    if (IsEmptyRow(record))
                    {
                        SkipCount++;
                        continue;
                    }

                    // An empty build result counts as a skip, not an error.
                    var built = KeeperConnectionBuilder.BuildSimple(context, record, baseGroup);
                    if (built.Length == 0)
                    {
                        SkipCount++;
                        continue;
                    }

                    connections.AddRange(built);
                    ParseCount += built.Length;
                }
                catch (Exception ex)
                {
                    ErrorCount++;
                    context.LogSilentError(ex);
                }
            }

            return connections.ToArray();
        }
    }
}
