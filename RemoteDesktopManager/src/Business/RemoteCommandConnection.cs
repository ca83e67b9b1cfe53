/*
 * Holds a remote command entry's mode, a custom proxy host and port, and the ID of an existing
 * proxy connection, all serialized by XmlSerializer. Values equal to their defaults are left out
 * of the XML, including Guid.Empty for the ID.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Newtonsoft.Json;

	using Daldevel.Utils;

    [Serializable()]
    public class RemoteCommandConnection : BaseConnection
	{
		public RemoteCommandConnection() : base()
		{
			this.Mode = RemoteCommandMode.Default;
			this.CustomProxyServerHost = string.Empty;
			// 8999 matches the DefaultValue, so an unchanged port is not written and reloads as
			// 8999.
			this.CustomProxyServerPort = 8999;
			this.ExistingProxyServerConnectionId = Guid.Empty;
		}

		#region XmlIgnore

		/// <summary>
		/// The ID has no DefaultValue attribute, so this flag keeps Guid.Empty out of the XML; when
		/// the element is missing, the constructor's Guid.Empty remains.
		/// </summary>
		[XmlIgnore()]
		public bool ExistingProxyServerConnectionIdSpecified
		{
			get { return this.ExistingProxyServerConnectionId != Guid.Empty; }
			set { }
		}
		#endregion

		//############################################################################################################
		// Properties
		//############################################################################################################

		#region Properties

		[DefaultValue("")]
		public string CustomProxyServerHost { get; set; }

		[DefaultValue(8999)]
		public int CustomProxyServerPort { get; set; }

		public Guid ExistingProxyServerConnectionId { get; set; }

		[DefaultValue(RemoteCommandMode.Default)]
		public RemoteCommandMode Mode { get; set; }

		#endregion

		//############################################################################################################
		// Functions
		//############################################################################################################

		#region Functions

		public RemoteCommandConnection CloneProject()
		{
			// MemberwiseClone makes a shallow copy of this object.
			RemoteCommandConnection ret = this.MemberwiseClone() as RemoteCommandConnection;
			return ret;
		}

		#endregion
	}
}
