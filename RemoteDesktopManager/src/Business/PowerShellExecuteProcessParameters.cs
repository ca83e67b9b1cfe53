/*
 * Holds options for running a PowerShell process and round-trips them through XML. The three enum
 * properties are hidden from XML and paired with int properties that write their numeric values
 * under the original element names. The stored form therefore depends on enum numbers, not member
 * names.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class PowerShellExecuteProcessParameters
	{
		public PowerShellExecuteProcessParameters()
		{
			this.Arguments = string.Empty;
			this.Command = string.Empty;
			this.ExecutionPolicy = string.Empty;
			this.InputFormat = PowerShellInputFormat.Text;
			this.NoLogo = false;
			this.NoProfile = false;
			this.OutputFormat = PowerShellInputFormat.Text;
			this.Run64BitsMode = false;
			this.Sta = false;
			this.Version = PowerShellVersion.Default;
		}

		[DefaultValue("")]
		public string Arguments { get; set; }
		[DefaultValue("")]
		public string Command { get; set; }
		[DefaultValue("")]
		public string ExecutionPolicy { get; set; }
		[XmlIgnore]
		public PowerShellInputFormat InputFormat { get; set; }
		/// <summary>
		/// Casting back does not check the number, so an undefined value read from XML is kept as
		/// that raw enum value; a value of 0 is left out when writing.
		/// </summary>
		[DefaultValue(0)]
		[XmlElement("InputFormat")]
		public int InputFormatAsInt32 {
			get { return (int)this.InputFormat; }
			set { this.InputFormat = (PowerShellInputFormat)value; }
		}
		[DefaultValue(false)]
		public bool NoLogo { get; set; }
		[DefaultValue(false)]
		public bool NoProfile { get; set; }
		[XmlIgnore]
		public PowerShellInputFormat OutputFormat { get; set; }
		/// <summary>
		/// OutputFormat is also typed as PowerShellInputFormat, and only its number is stored.
		/// </summary>
		[XmlElement("OutputFormat")]
		[DefaultValue(0)]
		public int OutputFormatAsInt32
		{
			get { return (int)this.OutputFormat; }
			set { this.OutputFormat = (PowerShellInputFormat)value; }
		}
		[DefaultValue(false)]
		public bool Run64BitsMode { get; set; }
		[DefaultValue(false)]
		public bool Sta { get; set; }
		[XmlIgnore]
		public PowerShellVersion Version { get; set; }
		/// <summary>
		/// Renumbering PowerShellVersion members would change what already stored numbers mean when
		/// read back.
		/// </summary>
		[XmlElement("Version")]
		[DefaultValue(0)]
		public int VersionAsInt32
		{
			get { return (int)this.Version; }
			set { this.Version = (PowerShellVersion)value; }
		}
	}
}
