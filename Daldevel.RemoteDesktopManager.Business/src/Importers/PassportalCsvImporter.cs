/*
 * Imports a CSV by fixed column positions instead of a header mapping. Import runs each row
 * through TransformCsvFormat, which strips leading slashes from the group column, then builds one
 * connection per row. The connection is a web-browser entry when the URL column has text,
 * otherwise a credential entry with hard-coded user name and password. Rows shorter than the
 * header are skipped, and an exception on a row is logged with its row number before the import
 * moves on.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class PassportalCsvImporter : CsvPasswordImporter
    {
        /// <summary>
        /// Zero-based column positions that TransformCsvFormat and Import read cells from directly.
        /// </summary>
        private readonly int descIndex = 1;
        private readonly int groupIndex = 8;
        private readonly int nameIndex = 4;
        private readonly int noteIndex = 6;
        private readonly int passwordIndex = 3;
        private readonly int urlIndex = 7;
        private readonly int usernameIndex = 2;

        public PassportalCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public Connection[] Import(Csv csv, ConnectionType connectionType, DataEntryConnectionType? dataEntryConnectionType, string baseGroup)
        {
            // A null csv returns an empty array silently, while a csv with no rows also shows the
            // generic error.
            if (csv == null)
            {
                return new Connection[0];
            }

            if (csv.Rows.Length == 0)
            {
                this.context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
                return new Connection[0];
            }

            var row = 0;
            var list = new List<Connection>();

            foreach (var csvRow in csv.Rows)
            {
                row++;
                try
                {                    
                    var newRow = this.TransformCsvFormat(csvRow);

                    // Compared after the transform has already read column 8, so a row too short
                    // for that throws inside the try and is logged rather than skipped here.
                    if(newRow.Values.Length < csv.Header.Length)
                    {
                        continue;
                    }

                    var connection = this.context.CreateConnectionInstance(ConnectionType.Credential);
                    if (connection == null)
                        continue;

                    // A URL that is empty or only whitespace counts as none, so user name and
                    // password go on the credentials. Otherwise they go on the web settings next
                    // to the URL.
                    if (string.IsNullOrWhiteSpace(newRow.Values[urlIndex]))
                    {
                        connection.ConnectionType = ConnectionType.Credential;
                        connection.Credentials.CredentialType = CredentialResolverConnectionType.HardCoded;
                        connection.Credentials.UserName = newRow.Values[usernameIndex];
                        connection.Credentials.Password = newRow.Values[passwordIndex];
                    }
                    else
                    {
                        connection.ConnectionType = ConnectionType.WebBrowser;
                        connection.WebBrowserUrl = newRow.Values[urlIndex];
                        connection.Web.UserName = newRow.Values[usernameIndex];
                        connection.Web.Password = newRow.Values[passwordIndex];
                    }
                    
                    connection.Name = newRow.Values[nameIndex];                                        
                    // The row's group is placed under baseGroup via FileUtils.Combine.
                    connection.Group = FileUtils.Combine(baseGroup, newRow.Values[groupIndex]);
                    connection.Description = newRow.Values[noteIndex];
                    // The descIndex column feeds keywords, except the exact value "No Credential
                    // Type", which gives empty keywords; the noteIndex column becomes the
                    // description.
                    connection.MetaInformation.Keywords = newRow.Values[descIndex] != "No Credential Type" ? newRow.Values[descIndex] : string.Empty;

                    list.Add(connection);
                }
                catch ( Exception ex )
                {
                    // The row number counts every row from 1, skipped ones included, so it matches
                    // the row's position in csv.Rows.
                    this.context.LogDebug($"Import error at row: {row}{Environment.NewLine}{ex.ToString()}");
                }
            }

            return list.ToArray();
        }

        public override CsvRow TransformCsvFormat(CsvRow row)
        {
            // Leading slashes are removed, so "/A/B" becomes "A/B" before it is combined with
            // baseGroup.
            row.Values[groupIndex] = row.Values[groupIndex].TrimStart('/');
            return row;
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            // All-empty mapping: Import reads cells by position instead of through this mapping.
            return new CsvImportMapping(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
}
