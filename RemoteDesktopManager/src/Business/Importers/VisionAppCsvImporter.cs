/*
 * Imports connections from a CSV export. Import checks that the file exists, GetConnections parses
 * it and copies each row's values by position into a VisionAppCsvConnection, and
 * ConvertToConnection maps that record to a Connection based on its protocol. Rows with the wrong
 * number of values, and protocols with no mapping, are dropped, so the result can be shorter than
 * the row count. A missing file or a bad header is reported through UIService and gives an empty
 * array, not null.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
	public static class VisionAppCsvImporter
	{
		/// <summary>
		/// Imports the specified file name.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>All connections in that file.</returns>
		public static Connection[] Import(string fileName)
		{
			if (!File.Exists(fileName))
			{
				UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist, false);
				return [];
			}

			return GetConnections(fileName);
		}

		private static Connection ConvertToConnection(VisionAppCsvConnection visionAppConnection)
		{
			if (visionAppConnection == null)
			{
				return null;
			}

			// The instance starts as a remote desktop connection, and the switch below overwrites
			// the type for each supported protocol.
			var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RemoteDesktopConnection, false, true, null);

			// Upper-casing makes the match case-insensitive, so "rdp" and "Rdp" both reach the RDP
			// case.
			switch (visionAppConnection.Protocol.ToUpperInvariant())
			{
				case "RDP":
					connection.ConnectionType = ConnectionType.RemoteDesktopConnection;
					// Destination wins when it is non-empty; otherwise the IP address column
					// becomes the host.
					connection.Host = !string.IsNullOrEmpty(visionAppConnection.Destination) ? visionAppConnection.Destination : visionAppConnection.IpAddress;
					break;
				case "VNC":
					connection.ConnectionType = ConnectionType.VNC;
					connection.Host = !string.IsNullOrEmpty(visionAppConnection.Destination) ? visionAppConnection.Destination : visionAppConnection.IpAddress;
					break;
				case "SSH":
					connection.ConnectionType = ConnectionType.SSHShell;
					connection.Host = !string.IsNullOrEmpty(visionAppConnection.Destination) ? visionAppConnection.Destination : visionAppConnection.IpAddress;
					break;
				case "ICA":
					connection.ConnectionType = ConnectionType.Citrix;
					connection.Citrix.CitrixType = CitrixType.IcaFile;
					// For ICA the address goes to Citrix.Host rather than the connection's own
					// Host.
					connection.Citrix.Host = !string.IsNullOrEmpty(visionAppConnection.Destination) ? visionAppConnection.Destination : visionAppConnection.IpAddress;
					break;
				case "TELNET":
					connection.ConnectionType = ConnectionType.Telnet;
					connection.Host = !string.IsNullOrEmpty(visionAppConnection.Destination) ? visionAppConnection.Destination : visionAppConnection.IpAddress;
					break;
				case "HTTP":
					connection.ConnectionType = ConnectionType.WebBrowser;
					// Web connections take their target from the URL column and get no Host.
					connection.WebBrowserUrl = visionAppConnection.Url;
					break;
				case "EXTAPP":
					return null; // Unsupported
				default:
					// A null result tells GetConnections to leave the row out.
					return null;
			}

			connection.Name = visionAppConnection.Name;
			connection.Description = visionAppConnection.Description;
			connection.MetaInformation.MAC = visionAppConnection.MacAddress;
			// The URL is stored here for every protocol, so an HTTP entry keeps it in two places.
			connection.MetaInformation.ServerRemoteManagementUrl = visionAppConnection.Url;
			connection.HostPort = visionAppConnection.Port;
			connection.Group = visionAppConnection.Folder;

			return connection;
		}

		private static Connection[] GetConnections(string fileName)
		{
			// Removing each line feed not preceded by a carriage return joins line breaks inside
			// field values, while CRLF row ends stay as record separators.
			var csv = Csv.LoadFromString(
			  Regex.Replace(File.ReadAllText(fileName), @"(?<!\r)\n", string.Empty), true, ';', '|');

			var nbField = csv.Header.Count();
			// The header must have exactly 12 fields; any other count rejects the whole file.
			if (nbField != 12)
			{
				UIService.ShowErrorMessage(MsgResources.InvalidCsvFormatInvalidHeaderFound, false);
				return [];
			}
			var connectionList = new List<Connection>();

			foreach (var row in csv.Rows)
			{
				// Rows outside 11 to 12 values are skipped without any message.
				if (row.Values.Count() < 11 || row.Values.Count() > 12)
				{
					continue;
				}

				var visionAppConnection = new VisionAppCsvConnection();
				visionAppConnection.Name = row.Values[1];
				visionAppConnection.Destination = row.Values[2];
				visionAppConnection.Description = row.Values[3];
				// An empty or non-numeric port value leaves port at 0.
				int.TryParse(row.Values[6], out var port);
				visionAppConnection.Port = port;
				visionAppConnection.Url = row.Values[7];
				visionAppConnection.IpAddress = row.Values[8];

				// An 11-value row has no MAC column, so protocol and folder move one place left. A
				// row with more than 12 values was skipped above.
				if (row.Values.Count() == 11)
				{
					visionAppConnection.Protocol = row.Values[9];
					visionAppConnection.Folder = row.Values[10];
				}
				if (row.Values.Count() == 12)
				{
					visionAppConnection.MacAddress = row.Values[9];
					visionAppConnection.Protocol = row.Values[10];
					visionAppConnection.Folder = row.Values[11];
				}

				var connection = ConvertToConnection(visionAppConnection);

				if (connection != null)
				{
					connectionList.Add(connection);
				}
			}

			return connectionList.ToArray();
		}

		/// <summary>
		/// Holds one row's values by name between parsing and conversion.
		/// </summary>
		public class VisionAppCsvConnection
		{
			public string Description { get; set; }
			public string Destination { get; set; }
			public string Folder { get; set; }
			public string IpAddress { get; set; }
			public string MacAddress { get; set; }
			public string Name { get; set; }
			public int Port { get; set; }
			public string Protocol { get; set; }
			public string Url { get; set; }
		}
	}
}
