/*
 * Holds one video adapter record for XML serialization, with Inventory attributes that label each
 * member. Equals and GetHashCode give it value semantics over most members, comparing the driver
 * list by content. ShouldSerializeInstalledDisplayDrivers keeps an empty driver list out of the
 * XML.
 */
using Daldevel.ModelGenerator.Attributes;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api,
																		ModelCodeGenerationTarget.Angular,
																		ModelCodeGenerationTarget.CommandLine})]
	public class RemoteVideo
	{
		#region Properties

		[Inventory(Name = "Adapter compatibility")]
		[DefaultValue("")]
		public string AdapterCompatibility { get; set; }

		[Inventory(Name = "Adapter DAC type")]
		[DefaultValue("")]
		public string AdapterDACType { get; set; }

		[Inventory(Name = "Adapter ram", Enabled = true, Format = InventoryAttributeFormat.Size)]
		[DefaultValue("")]
		public string AdapterRam { get; set; }

		// Availability, VideoArchitecture and VideoMemoryType are stored as raw int codes. The
		// attribute's EnumType names the enum each code belongs to.
		[Inventory(Name = "Availability", EnumType = typeof(InventoryVideoAvailability))]
		[DefaultValue(0)]
		public int Availability { get; set; }

		[Inventory(Name = "Driver version")]
		[DefaultValue("")]
		public string DriverVersion { get; set; }

		// There is no DefaultValue here. ShouldSerializeInstalledDisplayDrivers decides whether
		// the array is written.
		[Inventory(Name = "Installed display drivers")]
		public string[] InstalledDisplayDrivers { get; set; }

		[Inventory(Name = "Manufacturer", Enabled = true)]
		[DefaultValue("")]
		public string Manufacturer { get; set; }

		[Inventory(Name = "Name", Enabled = true)]
		[DefaultValue("")]
		public string Name { get; set; }

		[Inventory(Name = "Refresh rate", Sufix = "Hz")]
		[DefaultValue(0)]
		public int RefreshRate { get; set; }

		[Inventory(Name = "Screen info")]
		[DefaultValue("")]
		public string ScreenInfo { get; set; }

		[Inventory(Name = "Status")]
		[DefaultValue("")]
		public string Status { get; set; }

		// Takes any XML element no other property matches and writes it back out.
		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		[Inventory(Name = "Video architecture", EnumType = typeof(InventoryVideoArchitecture))]
		[DefaultValue(0)]
		public int VideoArchitecture { get; set; }

		[Inventory(Name = "Video memory type", EnumType = typeof(InventoryVideoMemoryType))]
		[DefaultValue(0)]
		public int VideoMemoryType { get; set; }

		#endregion

		// The int members stay at 0, which equals each of their DefaultValue attributes.
		public RemoteVideo()
		{
			AdapterCompatibility = string.Empty;
			AdapterDACType = string.Empty;
			AdapterRam = string.Empty;
			DriverVersion = string.Empty;
			Manufacturer = string.Empty;
			Name = string.Empty;
			ScreenInfo = string.Empty;
			Status = string.Empty;
			InstalledDisplayDrivers = ArrayUtils.Empty;
		}

		public RemoteVideo Clone()
		{
			// A shallow copy, so the clone shares the InstalledDisplayDrivers and
			// UnknownProperties arrays with this instance.
			return this.MemberwiseClone() as RemoteVideo;
		}

		protected bool Equals(RemoteVideo other)
		{
			// Static string.Equals compares ordinally and treats two nulls as equal. SequenceEqual
			// compares the arrays element by element in order, so {"a","b"} and {"b","a"} are
			// unequal.
			return  string.Equals(AdapterCompatibility, other.AdapterCompatibility) &&
					string.Equals(AdapterDACType, other.AdapterDACType) &&
					string.Equals(AdapterRam, other.AdapterRam) &&
					Availability == other.Availability &&
					string.Equals(DriverVersion, other.DriverVersion) &&
					string.Equals(Name, other.Name) &&
					RefreshRate == other.RefreshRate &&
					string.Equals(ScreenInfo, other.ScreenInfo) &&
					string.Equals(Status, other.Status) &&
					VideoArchitecture == other.VideoArchitecture &&
					VideoMemoryType == other.VideoMemoryType &&
					string.Equals(DriverVersion, other.DriverVersion) &&
					InstalledDisplayDrivers.SequenceEqual(other.InstalledDisplayDrivers);
		}

		public override bool Equals(object obj)
		{
			// The pattern match fails for null and for other types, returning false. An instance
			// of a derived class passes the test.
			if (obj is RemoteVideo other)
			{
				return Equals(other);
			}
			return false;
		}

		// Combines the fields by multiplying by 421 and adding each field's hash, with overflow
		// wrapping under unchecked. The arrays add a hash of their contents, not their reference
		// hash.
		public override int GetHashCode()
		{
			unchecked
			{
				// Seed value for the running combination.
				int hashCode = 1777;
				hashCode = (hashCode * 421 + AdapterCompatibility?.GetHashCode()) ?? 0;
				hashCode = (hashCode * 421 + AdapterDACType?.GetHashCode()) ?? 0;
				hashCode = (hashCode * 421 + AdapterRam?.GetHashCode()) ?? 0;
				hashCode = hashCode * 421 + Availability.GetHashCode();
				hashCode = hashCode * 421 + DriverVersion.GetHashCode();
				// The array's content hash starts at 17 and, for each element, multiplies by 31
				// and adds that element's hash. A null element adds 0. An empty array gives 17,
				// and ["x"] gives 17 * 31 + hash("x") = 527 + hash("x").
				hashCode = (hashCode * 421 + InstalledDisplayDrivers?.Aggregate(17, (h, s) => h * 31 + (s?.GetHashCode() ?? 0))) ?? 0;
				hashCode = (hashCode * 421 + Name?.GetHashCode()) ?? 0;
				hashCode = hashCode * 421 + RefreshRate.GetHashCode();
				hashCode = hashCode * 421 + ScreenInfo.GetHashCode();
				hashCode = (hashCode * 421 + Status?.GetHashCode()) ?? 0;
				hashCode = (hashCode * 421 + DriverVersion?.GetHashCode()) ?? 0;
				hashCode = hashCode * 421 + VideoArchitecture.GetHashCode();
				hashCode = hashCode * 421 + VideoMemoryType.GetHashCode();
				hashCode = (hashCode * 421 + InstalledDisplayDrivers?.Aggregate(17, (h, s) => h * 31 + (s?.GetHashCode() ?? 0))) ?? 0;
				return hashCode;
			}
		}

		/// <summary>
		/// Determines whether the <see cref="InstalledDisplayDrivers" /> is not null and not empty. Used by the XML Serializer.
		/// </summary>
		/// <returns><c>true</c> if the <see cref="InstalledDisplayDrivers" /> is not null and not empty; otherwise, <c>false</c>.</returns>
		public bool ShouldSerializeInstalledDisplayDrivers()
		{
			// When this returns false the element is not written. On reading, the property keeps
			// whatever the constructor assigned.
			return !ArrayUtils.IsNullOrEmpty(this.InstalledDisplayDrivers);
		}
	}
}
