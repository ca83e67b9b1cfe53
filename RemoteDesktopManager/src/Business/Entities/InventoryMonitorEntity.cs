/*
 * Holds one monitor's inventory record and converts it between a DataRow, a RemoteMonitor and a
 * column-keyed field dictionary, in the same layout as the memory entity. FromDataRow, also used
 * by the row constructor, reads every property including the three Guids. FromSource and
 * ToRemoteMonitor handle only the six display values. GetUniqueIdentifierFields keys a monitor by
 * device, manufacturer, name and both screen dimensions.
 */
using A;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[DataField(Includes = new int[] { 0 })]
	public class InventoryMonitorEntity : InventoryGenericEntity, IInventoryGenericEntity, IInventoryEntity
	{
		public InventoryMonitorEntity(DataRow row)
		{
			FromDataRow(row);
		}

		// Only ID and the two strings are set; Availability, Bandwidth and the screen sizes start
		// at 0, and DeviceID and ScanID start at Guid.Empty.
		public InventoryMonitorEntity()
		{
			ID = Guid.NewGuid();
			Manufacturer = string.Empty;
			Name = string.Empty;
		}

		public string IDFieldName => "ID";

		public string TableName => "Monitor";

		// Reads the same column names ToFields writes, plus ID, which ToFields omits.
		public void FromDataRow(DataRow row)
		{
			ID = DataHelper.GetGuid(row, "ID");
			DeviceID = DataHelper.GetGuid(row, "DeviceID");
			ScanID = DataHelper.GetGuid(row, "ScanID");
			Availability = DataHelper.GetInt32(row, "Availability", 0);
			Bandwidth = DataHelper.GetInt32(row, "Bandwidth", 0);
			Manufacturer = DataHelper.GetString(row, "Manufacturer");
			Name = DataHelper.GetString(row, "Name");
			ScreenHeight = DataHelper.GetInt32(row, "ScreenHeight", 0);
			ScreenWidth = DataHelper.GetInt32(row, "ScreenWidth", 0);
		}

		public RemoteMonitor ToRemoteMonitor()
		{
			// ID, DeviceID and ScanID are left out, and only the values RemoteMonitor holds are
			// carried.
			return new RemoteMonitor
			{
				Availability = Availability,
				Bandwidth = Bandwidth,
				Manufacturer = Manufacturer,
				Name = Name,
				ScreenHeight = ScreenHeight,
				ScreenWidth = ScreenWidth,
			};
		}

		public override Dictionary<string, object> GetUniqueIdentifierFields()
		{
			// Both dimensions are part of the key, so a monitor reported at 1920 by 1080 and later
			// at 1280 by 1024 on the same device yields two different key sets.
			return new Dictionary<string, object> {
				{"DeviceID", DeviceID},
				{"Manufacturer", Manufacturer},
				{"Name", Name},
				{"ScreenHeight", ScreenHeight},
				{"ScreenWidth", ScreenWidth},
			};
		}

		public override void FromSource(object source)
		{
			// A null source and a non-RemoteMonitor object both give null here and throw before
			// any assignment.
			var remoteMonitor = source as RemoteMonitor;
			if (remoteMonitor == null)
			{
				throw new InvalidInventoryParameterException();
			}
			// ID, DeviceID and ScanID are not touched by this copy and keep whatever they held
			// before.
			Availability = remoteMonitor.Availability;
			Bandwidth = remoteMonitor.Bandwidth;
			Manufacturer = remoteMonitor.Manufacturer;
			Name = remoteMonitor.Name;
			ScreenHeight = remoteMonitor.ScreenHeight;
			ScreenWidth = remoteMonitor.ScreenWidth;
		}

		public override Dictionary<string, object> ToFields()
		{
			return new Dictionary<string, object>
			{
				{ "DeviceID", DeviceID },
				{ "ScanID", ScanID },
				{ "Availability", Availability },
				{ "Bandwidth", Bandwidth },
				{ "Manufacturer", Manufacturer },
				{ "Name", Name },
				{ "ScreenHeight", ScreenHeight },
				{ "ScreenWidth", ScreenWidth },
			};
		}
		#region Properties
		// DefaultValue only describes the default; these ints are 0 because that is the default
		// for int, not because of the attribute.
		[DefaultValue(0)]
		public int Availability { get; set; }

		[DefaultValue(0)]
		public int Bandwidth { get; set; }

		public Guid DeviceID { get; set; }

		public Guid ID { get; set; }

		[DefaultValue("")]
		public string Manufacturer { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		public Guid ScanID { get; set; }

		[DefaultValue(0)]
		public int ScreenHeight { get; set; }

		[DefaultValue(0)]
		public int ScreenWidth { get; set; }
		#endregion
	}
}
