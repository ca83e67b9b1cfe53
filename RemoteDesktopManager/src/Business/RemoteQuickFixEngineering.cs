/*
 * Holds one installed update record as strings plus an install date, shaped for XmlSerializer
 * round trips. The constructor sets each member to the value the serializer assumes when the
 * member is absent. Clone returns a shallow copy.
 */
using Daldevel.ModelGenerator.Attributes;
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api, ModelCodeGenerationTarget.Angular })]
	public class RemoteQuickFixEngineering
	{
		#region Properties

		// XmlSerializer does not write a string equal to its DefaultValue and does not assign it
		// on reading. The constructor's empty string is therefore what an omitted member reads
		// back as.
		[DefaultValue("")]
		public string Caption { get; set; }

		[DefaultValue("")]
		public string CSName { get; set; }

		[DefaultValue("")]
		public string Description { get; set; }

		[DefaultValue("")]
		public string FixComments { get; set; }

		[DefaultValue("")]
		public string FixStatus { get; set; }

		[DefaultValue("")]
		public string HotFixID { get; set; }

		// This has no DefaultValue. ShouldSerializeInstallDate decides instead, and leaves out the
		// unset DateTime.MinValue that the constructor assigns.
		public DateTime InstallDate { get; set; }

		[DefaultValue("")]
		public string InstalledBy { get; set; }

		[DefaultValue("")]
		public string InstalledOn { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		[DefaultValue("")]
		public string ServicePackInEffect { get; set; }

		[DefaultValue("")]
		public string Status { get; set; }

		// Collects every XML element that matches no property here and writes it back on
		// serialization, so unknown elements survive a read and write.
		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteQuickFixEngineering"/> class.
		/// </summary>
		public RemoteQuickFixEngineering()
		{
			this.Caption = "";
			this.CSName = "";
			this.Description = "";
			this.FixComments = "";
			this.HotFixID = "";
			this.InstallDate = DateTime.MinValue;
			this.InstalledBy = "";
			this.InstalledOn = "";
			this.Name = "";
			this.ServicePackInEffect = "";
			this.Status = "";
			this.FixStatus = string.Empty;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>RemoteQuickFixEngineering.</returns>
		public RemoteQuickFixEngineering Clone()
		{
			// MemberwiseClone copies references, so the clone shares the UnknownProperties array
			// with this instance.
			return this.MemberwiseClone() as RemoteQuickFixEngineering;
		}

		/// <summary>
		/// Determines whether the <see cref="InstallDate" /> should be serialized. Used by the XML Serializer.
		/// </summary>
		/// <returns><c>true</c> if the <see cref="InstallDate" /> should be serialized; otherwise, <c>false</c>.</returns>
		public bool ShouldSerializeInstallDate()
		{
			return this.InstallDate != DateTime.MinValue;
		}

	}
}
