/*
 * Moves SSH port-forward definitions to and from CSV with the columns Source, SourcePort,
 * Destination, DestinationPort, Mode and an optional Description. Export writes a header and one
 * row per forward, then reports the outcome through UIManager. Import and ImportToList apply the
 * same row rules: 5 or 6 columns, a positive source port, a recognised mode, and a destination
 * with a positive port unless the mode is dynamic. Import wraps all accepted forwards in one new
 * SSH shell connection. ImportToList returns only the rows that do not match an existing forward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public static class PortForwardImporter
    {
        #region Public methods

        /// <summary>
        /// A null or empty filename or array makes the method return silently, with no file written
        /// and no message shown.
        /// </summary>
        public static void Export(string filename, PortForward[] portforwards)
        {
            if (string.IsNullOrEmpty(filename) || ArrayUtils.IsNullOrEmpty(portforwards))
                return;

            StringBuilder csvSB = new StringBuilder();
            csvSB.Append("Source,SourcePort,Destination,DestinationPort,Mode,Description" + Environment.NewLine);
            foreach (var portForward in portforwards)
            {
                string mode = string.Empty;
                // A mode outside the three listed cases is written as an empty column. Both import
                // methods drop such a row.
                switch (portForward.Mode)
                {
                    case PortForwardMode.Local:
                        mode = "local";
                        break;

                    case PortForwardMode.Remote:
                        mode = "remote";
                        break;

                    case PortForwardMode.Dynamic:
                        mode = "dynamic";
                        break;
                }

                string description = portForward.Description;
                if (description.Contains(','))
                {
                    description = description.Replace(",", "\",");
                }

                csvSB.Append(portForward.Source + "," + portForward.SourcePort + "," + portForward.Destination + "," + portForward.DestinationPort + "," + mode + "," + description + Environment.NewLine);
            }

            // A write failure is logged and reported with a message. No exception leaves the
            // method.
            try
            {
                File.WriteAllText(filename, csvSB.ToString());
                UIManager.ShowMessage(MsgResources.TheDataHasBeenExportedSuccessfully);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                UIManager.ShowMessage(MsgResources.UnableToExportData);
            }
        }

        /// <summary>
        /// Import from csv
        /// </summary>
        public static Connection[] Import(string fileName)
        {
            if (!File.Exists(fileName))
            {
                // A missing file shows an error and returns an empty array. ImportToList returns
                // null in the same case.
                UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheFileX, fileName));
                return Array.Empty<Connection>();
            }

            List<Connection> list = new List<Connection>();
            List<PortForward> portforwards = new List<PortForward>();
            // The SSH shell connection is created before parsing. If the file loads but no row is
            // valid, it is still returned with an empty PortForwards array.
            Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell, false);

            conn.Name = "SSH PortForward";
            // The second element of the returned tuple is discarded. A null table means the load
            // failed, and an empty array is returned.
            var (csv, _) = Csv.LoadFromFile(fileName, true);
            if (csv == null)
                return Array.Empty<Connection>();

            foreach (var row in csv.Rows)
            {
                var values = row.Values;
                // Rows with fewer than 5 or more than 6 columns are skipped without notice.
                if (values.Length < 5 || values.Length > 6)
                    continue;

                string src = values[0];
                string dst = values[2];
                // The mode is lowercased, so "L", "Local" and "local" are treated alike.
                string mode = values[4].ToLowerInvariant();

                int dstPort = 0;
                PortForwardMode pfMode;
                if (!int.TryParse(values[1], out int srcPort) || srcPort < 1)
                    continue;

                // Destination checks are skipped for dynamic mode and for an empty mode. The empty
                // mode still falls to the default case and is dropped. For example,
                // "localhost,1080,,,d" is accepted with an empty destination and a destination
                // port of 0.
                if (!string.IsNullOrEmpty(mode) && mode != "dynamic" && mode != "d")
                {
                    if (string.IsNullOrEmpty(dst) || !int.TryParse(values[3], out dstPort) || dstPort < 1)
                        continue;
                }

                switch (mode)
                {
                    case "l":
                    case "local":
                        pfMode = PortForwardMode.Local;
                        break;

                    case "r":
                    case "remote":
                        pfMode = PortForwardMode.Remote;
                        break;

                    case "d":
                    case "dynamic":
                        pfMode = PortForwardMode.Dynamic;
                        break;

                    default:
                        continue;
                }

                string description = string.Empty;

                if (values.Length == 6)
                {
                    description = values[5];
                }

                PortForward pf = new PortForward(src, srcPort, dst, dstPort, pfMode, description);
                // Each imported forward gets a new GUID, so importing the same file twice yields
                // distinct IDs.
                pf.ID = Guid.NewGuid().ToString();
                portforwards.Add(pf);
            }

            conn.Terminal.PortForwards = portforwards.ToArray();
            list.Add(conn);

            return list.ToArray();
        }

        /// <summary>
        /// Returns the valid rows that do not match any forward in portforwards. A missing file
        /// gives null, while a failed load gives an empty list.
        /// </summary>
        public static List<PortForward> ImportToList(string fileName, PortForward[] portforwards)
        {
            if (!File.Exists(fileName))
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheFileX, fileName));
                return null;
            }
            
            List<PortForward> imports = new List<PortForward>();
            var (csv, _) = Csv.LoadFromFile(fileName, true);
            if (csv == null)
                return new List<PortForward>();

            foreach (var row in csv.Rows)
            {
                var values = row.Values;
                if (values.Length < 5 || values.Length > 6)
                    continue;

                string src = values[0];
                string dst = values[2];

                string mode = values[4].ToLowerInvariant();

                int dstPort = 0;
                PortForwardMode pfMode;
                if (!int.TryParse(values[1], out int srcPort) || srcPort < 1)
                    continue;

                if (!string.IsNullOrEmpty(mode) && mode != "dynamic" && mode != "d")
                {
                    if (string.IsNullOrEmpty(dst) || !int.TryParse(values[3], out dstPort) || dstPort < 1)
                        continue;
                }

                switch (mode)
                {
                    case "l":
                    case "local":
                        pfMode = PortForwardMode.Local;
                        break;

                    case "r":
                    case "remote":
                        pfMode = PortForwardMode.Remote;
                        break;

                    case "d":
                    case "dynamic":
                        pfMode = PortForwardMode.Dynamic;
                        break;

                    default:
                        continue;
                }

                string description = string.Empty;

                if (values.Length == 6)
                {
                    description = values[5];
                }

                PortForward pfImport = new PortForward(src, srcPort, dst, dstPort, pfMode, description)
                {
                    ID = Guid.NewGuid().ToString()
                };

                bool shouldBeAdded = true;
                foreach (PortForward portForward in portforwards)
                {
                    // Matching compares mode, source, destination and both ports, but not
                    // description or ID. Rows repeated within the file are only checked against
                    // the passed array, not against each other.
                    if (portForward.Mode == pfImport.Mode &&
                        portForward.Source == pfImport.Source &&
                        portForward.SourcePort == pfImport.SourcePort &&
                        portForward.Destination == pfImport.Destination &&
                        portForward.DestinationPort == pfImport.DestinationPort)
                    {
                        shouldBeAdded = false;
                        break;
                    }
                }

                if (shouldBeAdded)
                    imports.Add(pfImport);
            }

            // The result holds only the new forwards. Merging them with the existing array is left
            // to the caller.
            return imports;
        }

        #endregion

    }
}
