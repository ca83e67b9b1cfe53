/*
 * Holds one memory module's inventory record and moves its values between three forms: a DataRow
 * read through DataHelper, a RemoteMemory object in both directions, and a dictionary keyed by the
 * same column names. FromDataRow fills every property, either directly or through the DataRow
 * constructor. FromSource and ToRemoteMemory carry only the hardware values, so the caller must
 * set ID, DeviceID and ScanID separately. GetUniqueIdentifierFields returns DeviceID, Capacity and
 * Manufacturer as the record's identifying subset, and TableName and IDFieldName name the table
 * and key column.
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
	public class InventoryMemoryEntity : InventoryGenericEntity, IInventoryGenericEntity, IInventoryEntity
	{
		// Builds the entity entirely from a stored row; nothing is defaulted first, so every
		// property takes whatever FromDataRow reads.
		public InventoryMemoryEntity(DataRow row)
		{
			FromDataRow(row);
		}

		// Creates a fresh record with a new ID and empty strings instead of null; DeviceID and
		// ScanID stay Guid.Empty and the int properties stay 0 until assigned.
		public InventoryMemoryEntity()
		{
			BankLabel = string.Empty;
			Capacity = string.Empty;
			Description = string.Empty;
			DeviceLocator = string.Empty;
			ID = Guid.NewGuid();
			Manufacturer = string.Empty;
			Name = string.Empty;
			SerialNumber = string.Empty;
			Speed = string.Empty;
		}

		public string IDFieldName => "ID";

		public string TableName => "Memory";

		public void FromDataRow(DataRow row)
		{
			// Column names match the keys ToFields writes, so a row saved from ToFields reads back
			// into the same properties, with ID taken from the row because ToFields leaves it out.
			ID = DataHelper.GetGuid(row, "ID");
			DeviceID = DataHelper.GetGuid(row, "DeviceID");
			ScanID = DataHelper.GetGuid(row, "ScanID");
			BankLabel = DataHelper.GetString(row, "BankLabel");
			Capacity = DataHelper.GetString(row, "Capacity");
			Description = DataHelper.GetString(row, "Description");
			DeviceLocator = DataHelper.GetString(row, "DeviceLocator");
			// Int columns pass 0 as the extra argument, the same value the DefaultValue attributes
			// below declare.
			FormFactor = DataHelper.GetInt32(row, "FormFactor", 0);
			InterleaveDataDepth = DataHelper.GetInt32(row, "InterleaveDataDepth", 0);
			InterleavePosition = DataHelper.GetInt32(row, "InterleavePosition", 0);
			Manufacturer = DataHelper.GetString(row, "Manufacturer");
			MemoryType = DataHelper.GetInt32(row, "MemoryType", 0);
			Name = DataHelper.GetString(row, "Name");
			SerialNumber = DataHelper.GetString(row, "SerialNumber");
			Speed = DataHelper.GetString(row, "Speed");
		}

		public RemoteMemory ToRemoteMemory()
		{
			// Only hardware values are copied; two entities that differ only in ID, DeviceID or
			// ScanID give identical RemoteMemory objects.
			return new RemoteMemory
			{
				BankLabel = BankLabel,
				Capacity = Capacity,
				Description = Description,
				DeviceLocator = DeviceLocator,
				FormFactor = FormFactor,
				InterleaveDataDepth = InterleaveDataDepth,
				InterleavePosition = InterleavePosition,
				Manufacturer = Manufacturer,
				MemoryType = MemoryType,
				Name = Name,
				SerialNumber = SerialNumber,
				Speed = Speed,
			};
		}

		public override Dictionary<string, object> GetUniqueIdentifierFields()
		{
			// Two modules on one device with equal Capacity and Manufacturer strings give equal
			// dictionaries, whatever their BankLabel, SerialNumber or Speed.
			return new Dictionary<string, object> {
				{"DeviceID", DeviceID},
				{"Capacity", Capacity},
				{"Manufacturer", Manufacturer}
			};
		}

		public override void FromSource(object source)
		{
			// The as-cast yields null both for a null source and for any object that is not a
			// RemoteMemory, so either case throws before any property changes.
			var remoteMemory = source as RemoteMemory;
			if (remoteMemory == null)
			{
				throw new InvalidInventoryParameterException();
			}
			// ID, DeviceID and ScanID keep their current values, so they must be set apart from
			// this call.
			BankLabel = remoteMemory.BankLabel;
			Capacity = remoteMemory.Capacity;
			Description = remoteMemory.Description;
			DeviceLocator = remoteMemory.DeviceLocator;
			FormFactor = remoteMemory.FormFactor;
			InterleaveDataDepth = remoteMemory.InterleaveDataDepth;
			InterleavePosition = remoteMemory.InterleavePosition;
			Manufacturer = remoteMemory.Manufacturer;
			MemoryType = remoteMemory.MemoryType;
			Name = remoteMemory.Name;
			SerialNumber = remoteMemory.SerialNumber;
			Speed = remoteMemory.Speed;
		}

		public override Dictionary<string, object> ToFields()
		{
			// ID is not included here; it is named separately through IDFieldName.
			return new Dictionary<string, object>
			{
				{ "DeviceID", DeviceID },
				{ "ScanID", ScanID },
				{ "BankLabel", BankLabel },
				{ "Capacity", Capacity },
				{ "Description", Description },
				{ "DeviceLocator", DeviceLocator },
				{ "FormFactor", FormFactor },
				{ "InterleaveDataDepth", InterleaveDataDepth },
				{ "InterleavePosition", InterleavePosition },
				{ "Manufacturer", Manufacturer },
				{ "MemoryType", MemoryType },
				{ "Name", Name },
				{ "SerialNumber", SerialNumber },
				{ "Speed", Speed },
			};
		}
		#region Properties
		// DefaultValue is metadata only and assigns nothing; the empty strings come from the
		// parameterless constructor.
		[DefaultValue("")]
		public string BankLabel { get; set; }

		[DefaultValue("")]
		public string Capacity { get; set; }

		[DefaultValue("")]
		public string Description { get; set; }

		public Guid DeviceID { get; set; }

		[DefaultValue("")]
		public string DeviceLocator { get; set; }

		[DefaultValue(0)]
		public int FormFactor { get; set; }

		public Guid ID { get; set; }

		[DefaultValue(0)]
		public int InterleaveDataDepth { get; set; }

		[DefaultValue(0)]
		public int InterleavePosition { get; set; }

		[DefaultValue("")]
		public string Manufacturer { get; set; }

		[DefaultValue(0)]
		public int MemoryType { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		public Guid ScanID { get; set; }

		[DefaultValue("")]
		public string SerialNumber { get; set; }

		[DefaultValue("")]
		public string Speed { get; set; }
		#endregion
	}
}
