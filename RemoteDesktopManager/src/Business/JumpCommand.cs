/*
 * Holds a jump entry with a Guid ID, a data source ID and two optional UTC times. IsJump is
 * derived rather than serialized. It turns true the first time LocalDateTimeUtc or
 * ParentConnection receives a non-null value, including when XmlSerializer assigns
 * LocalDateTimeUtc on load.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Daldevel.Utils;

	[Serializable()]
	public class JumpCommand : BaseConnection
	{
		#region properties fields

		private DateTime? localDateTimeUtc;
		private Connection parentConnection;

		#endregion

		public JumpCommand()
			: base()
		{
			// Each construction gets a fresh Guid, which XmlSerializer overwrites when the XML
			// carries an ID.
			this.ID = Guid.NewGuid();
			this.DataSourceID = string.Empty;
		}

		#region XmlIgnore

		/// <summary>
		/// Each nullable time is written only when it holds a value.
		/// </summary>
		[XmlIgnore()]
		public bool LocalDateTimeUtcSpecified { get { return this.LocalDateTimeUtc != null; } set { } }

		[XmlIgnore()]
		public bool ServerDateTimeUtcSpecified { get { return this.ServerDateTimeUtc != null; } set { } }

		#endregion

		//############################################################################################################
		// Properties
		//############################################################################################################

		#region Properties

		[DefaultValue("")]
		public string DataSourceID { get; set; }

		public Guid ID { get; set; }

		[XmlIgnore()]
		public bool IsJump { get; private set; }

		[DefaultValue(null)]
		public DateTime? LocalDateTimeUtc
		{
			get
			{
				return this.localDateTimeUtc;
			}
			set
			{
				// Null is ignored, so neither value can be cleared through its setter, and once
				// IsJump is true it stays true.
				if (value == null)
					return;
				this.IsJump = true;
				this.localDateTimeUtc = value;
			}
		}

		public Connection ParentConnection
		{
			get
			{
				return this.parentConnection;
			}
			set
			{
				if (value == null)
					return;
				this.IsJump = true;
				this.parentConnection = value;
			}
		}

		[DefaultValue(null)]
		public DateTime? ServerDateTimeUtc { get; set; }

		#endregion
		//############################################################################################################
		// Functions
		//############################################################################################################

		#region Functions

		public JumpCommand CloneProject()
		{
			// This is a shallow copy, so the clone keeps the same ID, IsJump value and
			// ParentConnection reference.
			JumpCommand ret = this.MemberwiseClone() as JumpCommand;
			return ret;
		}

		#endregion
	}
}
