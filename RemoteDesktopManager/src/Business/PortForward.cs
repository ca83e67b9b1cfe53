/*
 * One port-forwarding rule: source host and port, destination host and port, a mode, and an
 * optional ID and description. ToString renders it as a colon-separated spec, or as an empty
 * string when a port or destination that its mode needs is missing.
 */
using System.Reflection;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[Obfuscation]
	public class PortForward
	{
		/// <summary>
		/// Empty strings match the DefaultValue attributes, so a serializer that honors them leaves
		/// these fields out.
		/// </summary>
		public PortForward()
		{
			this.Destination = string.Empty;
			this.Source = string.Empty;
			this.ID = string.Empty;
		}

		/// <summary>
		/// ID and Description are left null here, not empty.
		/// </summary>
		public PortForward(string source, int sourcePort, string destination, int destinationPort, PortForwardMode mode)
		{
			this.Source = source;
			this.SourcePort = sourcePort;
			this.Destination = destination;
			this.DestinationPort = destinationPort;
			this.Mode = mode;
		}

		/// <summary>
		/// The same, with a description of the forward (an importer reads it from its file).
		/// </summary>
		public PortForward(string source, int sourcePort, string destination, int destinationPort, PortForwardMode mode, string description)
			: this(source, sourcePort, destination, destinationPort, mode)
		{
			this.Description = description;
		}

		[System.ComponentModel.DefaultValue("")]
		public string Description { get; set; }

		[System.ComponentModel.DefaultValue("")]
		public string Destination { get; set; }

		[System.ComponentModel.DefaultValue(0)]
		public int DestinationPort { get; set; }

		[System.ComponentModel.DefaultValue("")]
		public string ID { get; set; }

		[System.ComponentModel.DefaultValue(PortForwardMode.Local)]
		public PortForwardMode Mode { get; set; }

		[System.ComponentModel.DefaultValue("")]
		public string Source { get; set; }

		[System.ComponentModel.DefaultValue(0)]
		public int SourcePort { get; set; }

		public override string ToString()
		{
            if (this.SourcePort < 1)
                return string.Empty;

            if (this.Mode == PortForwardMode.Dynamic)
                return (string.IsNullOrEmpty(this.Source) ? string.Empty : this.Source + ":") + this.SourcePort.ToString(System.Globalization.CultureInfo.InvariantCulture);

			if (string.IsNullOrEmpty(this.Destination) || this.DestinationPort < 1)
				return string.Empty;

			if (string.IsNullOrEmpty(Source))
			{
				return this.SourcePort.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + this.Destination + ":" + this.DestinationPort;
			}
			else
			{
				return this.Source + ":" + this.SourcePort.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + this.Destination + ":" + this.DestinationPort;
			}
		}
	}
}
