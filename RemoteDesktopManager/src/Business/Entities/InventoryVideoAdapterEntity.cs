/*
 * Holds one video adapter from an inventory scan and converts it between a DataRow, a RemoteVideo
 * object and field dictionaries. Its installed display drivers are kept as child
 * InventoryVideoInstalledDriverEntity objects: FromSource wraps each driver string into one, and
 * ToRemoteVideo unwraps them back into a string array. FromDataRow reads only the adapter columns
 * and leaves InstalledDrivers unset, so that array must be assigned, for example by FromSource,
 * before ToRemoteVideo is called.
 */
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class InventoryVideoAdapterEntity : InventoryEntity, IInventoryEntity
	{
		/// <summary>
		/// This skips the parameterless constructor's defaults, so every value comes from the row.
		/// </summary>
		public InventoryVideoAdapterEntity(DataRow row)
		{
			FromDataRow(row);
		}

		public InventoryVideoAdapterEntity()
		{
			this.AdapterCompatibility = string.Empty;
			this.AdapterDACType = string.Empty;
			this.AdapterRam = string.Empty;
			this.DriverVersion = string.Empty;
			this.ID = System.Guid.NewGuid();
			this.Manufacturer = string.Empty;
			this.Name = string.Empty;
			this.ScreenInfo = string.Empty;
			this.Status = string.Empty;
		}

		public string TableName
		{
			get
			{
				return "InventoryVideoAdapter"; //NOCONSTLOCCHK
			}
		}

		public void FromDataRow(DataRow row)
		{
			this.ID = row.GetValueEx<Guid>("ID");
			this.DeviceID = row.GetValueEx<Guid>("DeviceID");
			this.ScanID = row.GetValueEx<Guid>("ScanID");
			this.AdapterCompatibility = row.GetValueEx<string>("AdapterCompatibility");
			this.AdapterDACType = row.GetValueEx<string>("AdapterDACType");
			this.AdapterRam = row.GetValueEx<string>("AdapterRam");
			this.Availability = row.GetValueEx<int>("Availability", 0);
			this.DriverVersion = row.GetValueEx<string>("DriverVersion");
			this.Manufacturer = row.GetValueEx<string>("Manufacturer");
			this.Name = row.GetValueEx<string>("Name");
			this.RefreshRate = row.GetValueEx<int>("RefreshRate", 0);
			this.ScreenInfo = row.GetValueEx<string>("ScreenInfo");
			this.Status = row.GetValueEx<string>("Status");
			this.VideoArchitecture = row.GetValueEx<int>("VideoArchitecture", 0);
			this.VideoMemoryType = row.GetValueEx<int>("VideoMemoryType", 0);
		}

		/// <summary>
		/// This calls InstalledDriversToString, which runs Select on InstalledDrivers, so a null
		/// array makes this throw ArgumentNullException.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.RemoteVideo ToRemoteVideo()
		{
			var remVideo = new Daldevel.RemoteDesktopManager.Business.RemoteVideo()
			{
				AdapterCompatibility = this.AdapterCompatibility,
				AdapterDACType = this.AdapterDACType,
				AdapterRam = this.AdapterRam,
				Availability = this.Availability,
				DriverVersion = this.DriverVersion,
				InstalledDisplayDrivers = this.InstalledDriversToString(),
				Manufacturer = this.Manufacturer,
				Name = this.Name,
				RefreshRate = this.RefreshRate,
				ScreenInfo = this.ScreenInfo,
				Status = this.Status,
				VideoArchitecture = this.VideoArchitecture,
				VideoMemoryType = this.VideoMemoryType
			};

			return remVideo;
		}

		#region IInventoryEntity

		/// <summary>
		/// The match key is DriverVersion, Manufacturer and VideoArchitecture, without Name. Two
		/// adapters with different names but the same three values give equal dictionaries.
		/// </summary>
		public override Dictionary<string, object> GetUniqueIdentifierFields()
		{
            var fields = new Dictionary<string, object>
             {
                 { "DriverVersion", this.DriverVersion },
                 { "Manufacturer", this.Manufacturer },
                 { "VideoArchitecture", this.VideoArchitecture }
             };

            return fields;
		}

		/// <summary>
		/// A source that is null or not a RemoteVideo raises InvalidInventoryParameterException
		/// before anything is copied.
		/// </summary>
		public override void FromSource(object source)
		{
			var remoteVideo = source as Daldevel.RemoteDesktopManager.Business.RemoteVideo;
			if (remoteVideo == null)
			{
				throw new InvalidInventoryParameterException();
			}

			this.AdapterCompatibility = remoteVideo.AdapterCompatibility;
			this.AdapterDACType = remoteVideo.AdapterDACType;
			this.AdapterRam = remoteVideo.AdapterRam;
			this.Availability =remoteVideo.Availability;
			this.DriverVersion = remoteVideo.DriverVersion;
			// Each driver string becomes a new child entity, and that entity's constructor gives
			// it a fresh ID. Its InventoryVideoAdapterID and ScanID stay Guid.Empty here, and a
			// null InstalledDisplayDrivers makes Select throw.
			this.InstalledDrivers = remoteVideo.InstalledDisplayDrivers.Select(driver => new InventoryVideoInstalledDriverEntity
			{
				InstalledDriver = driver
			}).ToArray();
			this.Manufacturer = remoteVideo.Manufacturer;
			this.Name = remoteVideo.Name;
			this.RefreshRate = remoteVideo.RefreshRate;
			this.ScreenInfo = remoteVideo.ScreenInfo;
			this.Status = remoteVideo.Status;
			this.VideoArchitecture = remoteVideo.VideoArchitecture;
			this.VideoMemoryType = remoteVideo.VideoMemoryType;
		}

		public InventoryVideoInstalledDriverEntity[] InstalledDrivers { get; set; }

		/// <summary>
		/// Returns the InstalledDriver strings in the same order as the child entities, reversing
		/// the wrapping done in FromSource.
		/// </summary>
		private string[] InstalledDriversToString()
		{
			return this.InstalledDrivers
			.Select(installedDriver => installedDriver.InstalledDriver)
			.ToArray();
		}
		#endregion


		/// <summary>
		/// The empty strings set by the parameterless constructor match these DefaultValue
		/// attributes.
		/// </summary>
		[DefaultValue("")]
		public string AdapterCompatibility { get; set; }
		[DefaultValue("")]
		public string AdapterDACType { get; set; }
		[DefaultValue("")]
		public string AdapterRam { get; set; }
		[DefaultValue(0)]
		public int Availability { get; set; }
		[DefaultValue("")]
		public string DriverVersion { get; set; }
		[DefaultValue("")]
		public string Manufacturer { get; set; }
		[DefaultValue("")]
		public string Name { get; set; }
		[DefaultValue(0)]
		public int RefreshRate { get; set; }
		[DefaultValue("")]
		public string ScreenInfo { get; set; }
		[DefaultValue("")]
		public string Status { get; set; }
		[DefaultValue(0)]
		public int VideoArchitecture { get; set; }
		[DefaultValue(0)]
		public int VideoMemoryType { get; set; }

		public Guid ID { get; set; }

		public Guid DeviceID { get; set; }

		public Guid ScanID { get; set; }
	}
}
