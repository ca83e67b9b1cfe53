/*
 * A key-value-observable model holds one SSH port forwarding rule: protocol, location, source port
 * and destination. AsString writes a compact colon-separated text form. FromString reads that form
 * back and also accepts an equals-separated form. AsOSXCLIString builds a command-line fragment
 * instead. The keyPathsForValuesAffecting methods make locationText and protocolText refresh
 * whenever location or protocol changes.
 */
using System;
using System.Text;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using SSHPortForwardingLocation = Daldevel.RemoteDesktopManager.PortForwardMode;

namespace Client.Scaffolds
{
    /// <summary>
    /// This registers the class with the Objective-C runtime under this name.
    /// </summary>
    [Register ("SSHPortForwardingConfigurationModel")]
	public class SSHPortForwardingConfigurationModel : NSObject
	{
		private SSHPortForwardingLocation _location;
		private SSHPortForwardingProtocol _protocol;

		[Export ("location")] 
		public SSHPortForwardingLocation Location 
		{
			get { return this._location; }
			set
			{
				if (this._location != value) 
				{
					this.WillChangeValue ("location");
					this._location = value; 
					this.DidChangeValue ("location");
				}
			}
		}

		[Export ("locationText")] 
		public string LocationText
		{
			get { return Enum.GetName(typeof(SSHPortForwardingLocation), this.Location); }
		}

		[Export ("protocol")] 
		public SSHPortForwardingProtocol Protocol 
		{
			get { return this._protocol; }
			set
			{
				if (this._protocol != value) 
				{
					this.WillChangeValue ("protocol");
					this._protocol = value; 
					this.DidChangeValue ("protocol");
				}
			}
		}

		[Export ("protocolText")] 
		public string ProtocolText
		{
			get { return Enum.GetName(typeof(SSHPortForwardingProtocol), this.Protocol); }
		}

		private string _source_port = string.Empty;
		[Export ("sourcePort")] 
		public string SourcePort 
		{
			get 
			{ 
				if (this._source_port == null) { return string.Empty; }
				return this._source_port; 
			}
			set
			{
				if (this._source_port != value) 
				{
					this.WillChangeValue ("sourcePort");
					this._source_port = value; 
					this.DidChangeValue ("sourcePort");
				}
			}
		}

		private string _destination = string.Empty;
		[Export ("destination")] 
		public string Destination 
		{
			get 
			{ 
				if (this._destination == null) { return string.Empty; }
				return this._destination; 
			}
			set
			{
				if (this._destination != value) 
				{
					this.WillChangeValue ("destination");
					this._destination = value; 
					this.DidChangeValue ("destination");
				}
			}
		}

		public SSHPortForwardingConfigurationModel() : base() 
		{
		}

		public static string AsOSXCLIString(SSHPortForwardingConfigurationModel model)
		{
			string forwarding_command = string.Empty;

			// Dynamic forwarding reads only the port and yields "-D <port> " with a trailing
			// space.
			if (model.Location == SSHPortForwardingLocation.Dynamic)
			{
				forwarding_command += string.Format("-D {0} ", model.SourcePort);
			}
			else 
			{
				string location_string = model.Location == SSHPortForwardingLocation.Local ? "-L" : "-R";
				string protocol_string = model.Protocol == SSHPortForwardingProtocol.TCP ? "tcp" : "udp";

				// Destination must be exactly host:port; any other number of colon-separated parts
				// returns the sshCannotExportToCLI marker instead of a command.
				string[] destination_split = model.Destination.Split(':');

				if (destination_split.Length != 2)
                {
					return "sshCannotExportToCLI";
                }

				// For example, TCP with source port "8080" and destination "db:5432" gives
				// "tcp/local_port=8080/remote_host=db/remote_port=5432".
				forwarding_command = string.Format("{0}/local_port={2}/remote_host={3}/remote_port={4}", protocol_string, location_string, model.SourcePort, destination_split[0], destination_split[1]);
			}

			return forwarding_command;
		}

		public static string AsString(SSHPortForwardingConfigurationModel model)
		{
			// The output is <4|5>:<L|R|D>:<sourcePort>[:<destination>], with 4 for TCP and 5
			// otherwise. A UDP Local rule from 8080 to db:5432 gives "5:L:8080:db:5432", and a TCP
			// Dynamic rule on 1080 gives "4:D:1080".
			StringBuilder sb = new StringBuilder();

			//Protocol
			sb.Append(model.Protocol == SSHPortForwardingProtocol.TCP ? "4:" : "5:");

			//Location
			if (model.Location == SSHPortForwardingLocation.Local)
			{
				sb.Append("L:");
			}
			else if (model.Location == SSHPortForwardingLocation.Remote)
			{
				sb.Append("R:");
			}
			else
			{
				sb.Append("D:");
			}

			//Source port
			sb.Append(model.SourcePort);

			//Destination            
			if (model.Location != SSHPortForwardingLocation.Dynamic)
			{
				sb.AppendFormat(":{0}", model.Destination);
			}

			return sb.ToString();
		}

		public static SSHPortForwardingConfigurationModel FromString(string s)
		{            
			if (string.IsNullOrWhiteSpace(s))
			{
				return null;
			}

			// Rewrite the "<4|5>:<L|R|D>:<sourcePort>[:<destination>]" form produced by AsString.
			if (s.Length > 3 && s[1] == ':' && s[3] == ':')
			{
				// Splitting into at most four parts keeps colons inside the destination, so
				// "4:L:8080:db:5432" becomes "4L8080=db:5432" and "5:D:1080" becomes "5D1080".
				string[] parts = s.Split(new[] { ':' }, 4);
				s = parts[0] + parts[1] + parts[2] + (parts.Length > 3 ? "=" + parts[3] : string.Empty);
			}

			SSHPortForwardingConfigurationModel model = new SSHPortForwardingConfigurationModel();
			// The first part carries the protocol digit, the location letter and the port, so
			// "4L8080" gives TCP and port "8080"; any digit other than '4' means UDP.
			string[] s_split = s.Split('=');
			model.Protocol = s_split[0][0] == '4' ? SSHPortForwardingProtocol.TCP : SSHPortForwardingProtocol.UDP;
			model.SourcePort = s_split[0].Substring(2);

			// The location letter is only read when a destination part exists; without '=' the
			// rule becomes Dynamic whatever letter it had.
			if (s_split.Length > 1)
			{
				char type = s_split[0][1];

				if (type == 'L')
				{
					model.Location = SSHPortForwardingLocation.Local;
				}
				else if (type == 'R')
				{
					model.Location = SSHPortForwardingLocation.Remote;
				}
				else
				{
					model.Location = SSHPortForwardingLocation.Dynamic;
				}

				// Only the text between the first and second '=' is kept as the destination.
				model.Destination = s_split[1];
			}
			else
			{
				model.Location = SSHPortForwardingLocation.Dynamic;
			}

			return model;
		}

		/// <summary>
		/// Key-value observing learns here that locationText depends on location, so bound labels
		/// refresh when Location is set.
		/// </summary>
		[Export("keyPathsForValuesAffectingLocationText")]
		public static NSSet KeyPathsForValuesAffectingLocationText()
		{
			return new NSSet(new [] { "location" }); 
		}

		[Export("keyPathsForValuesAffectingProtocolText")]
		public static NSSet KeyPathsForValuesAffectingProtocolText()
		{
			return new NSSet(new [] { "protocol" }); 
		}
	}
}
