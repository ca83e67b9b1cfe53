/*
 * Holds the settings of a document entry and round-trips them through XmlSerializer, which skips a
 * property when it equals its DefaultValue or when its matching ...Specified property returns
 * false. The password and the document bytes are not serialized in plain form: Password passes
 * through EncryptionManager into SafePassword, and Data passes through Connection's static helpers
 * into EmbeddedData. Only those stored forms reach the XML. ConvertFrom lets the base class push a
 * password in, and CloneProject makes shallow copies.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Daldevel.Utils;

	[Serializable()]
	[SmartConvert()]
	public class DocumentConnection : BaseConnection
	{
		/// <summary>
		/// Each value set here, apart from Password, equals its property's DefaultValue. That keeps
		/// saving and loading stable, because XmlSerializer omits a value equal to its
		/// DefaultValue, and a missing element leaves the constructor's value in place on reload.
		/// </summary>
		public DocumentConnection() : base()
		{
			// This goes through the setter, so an empty input stores an empty SafePassword without
			// calling the encryption manager.
			this.Password = string.Empty;
			this.Filename = string.Empty;
			this.Program = string.Empty;
			this.WorkingDirectory = string.Empty;
			this.UseShellExecute = true;
			this.UseDefaultWorkingDirectory = true;
			this.EmbeddedDataID = string.Empty;
			this.TextDocumentFormat = string.Empty;
			this.Title = string.Empty;
			this.AllowExport = true;
			this.AllowPreview = true;
			this.ReadOnly = true;
			this.ConnectionSubType = string.Empty;
		}

		#region XmlIgnore

		/// <summary>
		/// XmlSerializer reads this flag to decide whether to write EmbeddedData, and writes it
		/// only when ArrayUtils.IsNullOrEmpty reports false. The empty setter lets deserialization
		/// assign the flag without effect.
		/// </summary>
		[XmlIgnore()]
		public bool EmbeddedDataSpecified { get { return !ArrayUtils.IsNullOrEmpty(this.EmbeddedData); } set { } }

		#endregion

		//############################################################################################################
		// Properties
		//############################################################################################################

		#region Properties

		[DefaultValue("")]
		public string TextDocumentFormat { get; set; }

		[DefaultValue(true)]
		public bool AllowExport { get; set; }

		[DefaultValue(false)]
		public bool AllowExportForEveryone { get; set; }

		[DefaultValue(true)]
		public bool AllowPreview { get; set; }

		[DefaultValue("")]
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// Each get runs Connection.DeserializeData over the stored EmbeddedData, and each set
		/// replaces EmbeddedData with Connection.SerializeData of the new value.
		/// </summary>
		[XmlIgnore()]
		public byte[] Data
		{
			get { return Connection.DeserializeData(this.EmbeddedData); }
			set { this.EmbeddedData = Connection.SerializeData(value); }
		}

		[DefaultValue(DocumentDataMode.Link)]
		public DocumentDataMode DocumentDataMode { get; set; }

		[DefaultValue(DocumentConnectionType.Default)]
		public DocumentConnectionType DocumentType { get; set; }

		public byte[] EmbeddedData { get; set; }
		
		[DefaultValue("")]
		public string EmbeddedDataID { get; set; }

		[DefaultValue("")]
		public string Filename { get; set; }
		
		[XmlIgnore()]
		public string Password
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePassword))
				{
					return string.Empty;
				}
				else
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetPasswordStorageKey());
				}
			}
			set
			{
				// Null and empty both store an empty SafePassword, which its DefaultValue then
				// keeps out of the XML; the getter turns that back into an empty string.
				if (string.IsNullOrEmpty(value) == true)
				{
					this.SafePassword = string.Empty;
				}
				else
				{
					// The getter and this setter both take their key from GetPasswordStorageKey,
					// so a stored value is read back with the key returned at load time.
					this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordStorageKey());
				}
			}
		}

		[DefaultValue(PDFViewerType.Default)]
		public PDFViewerType PDFViewer { get; set; }

		[DefaultValue("")]
		public string Program { get; set; }

		[DefaultValue(true)]
		public bool ReadOnly { get; set; }

		[DefaultValue(false)]
		public bool Run64BitsMode { get; set; }

		[DefaultValue(false)]
		public bool EditOnOpen { get; set; }

		[DefaultValue("")]
		public string Title { get; set; }
		
		[DefaultValue(false)]
		public bool RunAsAdministrator { get; set; }

		[DefaultValue("")]
		public string SafePassword { get; set; }
		
		[DefaultValue(0)]
		public long Size { get; set; }

		[DefaultValue(true)]
		public bool UseDefaultWorkingDirectory { get; set; }

		[DefaultValue(true)]
		public bool UseShellExecute { get; set; }

		[DefaultValue(false)]
		public bool UseWebDefaultCredentials { get; set; }

		[DefaultValue("")]
		public string WorkingDirectory { get; set; }

		#endregion

		//############################################################################################################
		// Functions
		//############################################################################################################

		#region Functions

		public DocumentConnection CloneProject()
		{
			// MemberwiseClone makes a shallow copy, so the EmbeddedData array is shared between
			// the clone and the original.
			DocumentConnection ret = this.MemberwiseClone() as DocumentConnection;
			return ret;
		}

		/// <summary>
		/// This applies the password only for ConnectionType.Document with a non-null password, and
		/// an empty string is accepted and clears SafePassword. For example, (Document, "abc")
		/// encrypts into SafePassword and returns true, while (Document, null) or any other type
		/// returns false and leaves this object unchanged.
		/// </summary>
		protected internal override bool ConvertFrom(Connection connection, ConnectionType inputType, string dataSourceName, string password)
		{
			if (inputType == ConnectionType.Document && password != null)
			{
				this.Password = password;
				return true;
			}

			return false;
		}

		private static string GetPasswordStorageKey()
		{
			return "<password-storage-key>";
		}
		#endregion
	}
}
