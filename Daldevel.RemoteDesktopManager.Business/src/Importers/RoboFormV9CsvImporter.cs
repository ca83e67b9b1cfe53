/*
 * Maps the rows of a CSV export that has a header row into web browser connections. GetMapping
 * picks column names by trying candidate header spellings case-insensitively. Import then walks
 * every row, trims leading slashes from the folder column through the private TransformCsvFormat
 * overload, and reads each field by header name. Rows shorter than the header, rows where no
 * connection instance is created, and rows with every field empty are dropped. Exceptions are
 * logged with the 1-based row number, and the loop continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class RoboFormV9CsvImporter : CsvPasswordImporter
    {
        public RoboFormV9CsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public Connection[] Import(Csv csv, ConnectionType connectionType, DataEntryConnectionType? dataEntryConnectionType, string baseGroup)
        {
            // A null csv returns silently, while a csv with no rows shows an error message.
            if (csv == null)
            {
                return [];
            }

            if (csv.Rows.Length == 0)
            {
                context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
                return [];
            }

            // In this class the mapping is null only when the header is null or empty.
            var mapping = GetMapping(csv.Header);

            if (mapping == null)
            {
                context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
                return [];
            }

            List<Connection> connections = [];
            var rowLine = 0;

            foreach (var row in csv.Rows)
            {
                // Incremented before the try block, so the logged number counts every row,
                // including skipped ones, starting from 1.
                rowLine++;
                try
                {
                    // Trims the folder column of this row in place before any value is read.
                    var csvRow = TransformCsvFormat(row, csv.Header);
                    //do not extract from csv when the line is invalid or its title are not handled yet
                    if (csvRow.Values.Length < csv.Header.Length) continue;
                    var connection = context.CreateConnectionInstance(ConnectionType.WebBrowser);
                    if (connection is null) continue;

                    connection.Name = GetData(csvRow, csv.Header, mapping.NameFieldName);
                    connection.ConnectionType = ConnectionType.WebBrowser;

                    connection.Web.UserName = GetData(csvRow, csv.Header, mapping.UserNameFieldName);
                    connection.Web.Password = GetData(csvRow, csv.Header, mapping.PasswordFieldName);
                    // Read by this fixed column name rather than through the mapping; a non-empty
                    // value becomes an equivalent URL.
                    var matchUrl = GetData(csvRow, csv.Header, "MatchUrl");

                    if (!string.IsNullOrEmpty(matchUrl))
                    {
                        connection.Web.EquivalentUrlItemsList.Add(new EquivalentUrlItem
                        {
                            Url = matchUrl
                        });
                    }
                    
                    connection.WebBrowserUrl = GetData(csvRow, csv.Header, mapping.UrlFieldName);
                    // The base group is combined with the row's folder value; without a folder
                    // column the base group is used as is.
                    connection.Group = GetGroup(csvRow, csv.Header, mapping.GroupFieldName, baseGroup);
                    connection.Description = GetData(csvRow, csv.Header, mapping.DescriptionFieldName);
                    connection.OpenEmbedded = true;

                    // An unnamed entry takes its URL as its name.
                    if (string.IsNullOrEmpty(connection.Name))
                        connection.Name = connection.WebBrowserUrl;

                    // The connection is kept when at least one of these fields has content.
                    if (!string.IsNullOrEmpty(connection.Name)
                        || !string.IsNullOrEmpty(connection.Description)
                        || !string.IsNullOrEmpty(connection.Web.UserName)
                        || !string.IsNullOrEmpty(connection.Web.Domain)
                        || !string.IsNullOrEmpty(connection.Web.Password)
                        || !string.IsNullOrEmpty(connection.WebBrowserUrl)
                        || !connection.Web.EquivalentUrlItemsList.IsNullOrEmpty())
                    {
                        connections.Add(connection);
                    }
                }
                catch (Exception exception)
                {
                    context.LogSilentError(exception);
                    context.LogSilentError($"Import error at row {rowLine}");
                }
            }

            return [.. connections];
        }

        public override CsvRow TransformCsvFormat(CsvRow row)
        {
            // This public overload passes no header, so no folder trimming takes place.
            return TransformCsvFormat(row, null);
        }

        protected override CsvImportMapping? GetMapping(string[] csvHeader)
        {
            if (csvHeader == null || csvHeader.Length == 0)
                return null;

            // Candidate order sets priority: a header containing both "Title" and "Name" yields
            // "Name". The returned value is the header's own spelling.
            var nameField = FindColumn(csvHeader, "Name", "Title");
            var urlField = FindColumn(csvHeader, "Url", "URL", "Website");
            var userField = FindColumn(csvHeader, "Login", "Username", "User");
            var passwordField = FindColumn(csvHeader, "Pwd", "Password", "Pass");
            var notesField = FindColumn(csvHeader, "Note", "Notes", "Description");
            var folderField = FindColumn(csvHeader, "Folder", "Group", "Category");

            // A missing name column falls back to the first header column. Other missing columns
            // become empty strings, which GetData and GetGroup treat as absent.
            return new CsvImportMapping(
                groupFieldName: folderField ?? string.Empty,
                nameFieldName: nameField ?? csvHeader[0],
                urlFieldName: urlField ?? string.Empty,
                userNameFieldName: userField ?? string.Empty,
                domainFieldName: string.Empty,
                passwordFieldName: passwordField ?? string.Empty,
                descriptionFieldName: notesField ?? string.Empty);
        }

        private static string? FindColumn(string[] headers, params string[] candidates)
        {
            // Searches candidate-first, so an earlier candidate beats a header column that appears
            // earlier.
            return candidates.Select(candidate => headers.FirstOrDefault(h => h.Equals(candidate, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(match => match is not null);
        }

        private static string GetData(CsvRow csvRow, string[] header, string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return string.Empty;
            }
            
            for (var i = 0; i < header.Length; i++)
            {
                if (header[i].Equals(tag, StringComparison.OrdinalIgnoreCase))
                {
                    // A null cell reads as an empty string.
                    return csvRow.Values[i] ?? string.Empty;
                }
            }
            
            return string.Empty;
        }

        private static string GetGroup(CsvRow csvRow, string[] header, string tag, string currentGroup)
        {
            if (string.IsNullOrEmpty(tag)) return currentGroup;
            
            for (var i = 0; i < header.Length; i++)
            {
                if (header[i].Equals(tag, StringComparison.OrdinalIgnoreCase))
                {
                    var csvGroup = csvRow.Values[i] ?? string.Empty;
                    return FileUtils.Combine(currentGroup, csvGroup);
                }
            }
            
            return currentGroup;
        }
        
        private CsvRow TransformCsvFormat(CsvRow row, string[]? header)
        {
            if (header != null)
            {
                // Uses the same candidate list as GetMapping, so the trimming targets the column
                // that is mapped to the group.
                var folderField = FindColumn(header, "Folder", "Group", "Category");
                
                if (folderField != null)
                {
                    for (var i = 0; i < header.Length; i++)
                    {
                        if (header[i].Equals(folderField, StringComparison.OrdinalIgnoreCase))
                        {
                            // For example, "/Work/Mail" becomes "Work/Mail" and a null cell
                            // becomes an empty string; the row is modified and returned as the
                            // same object.
                            row.Values[i] = row.Values[i]?.TrimStart('/') ?? string.Empty;
                            break;
                        }
                    }
                }
            }

            return row;
        }
    }
}
