/*
 * Holds one processor record of an inventory scan and converts it between three forms: a database
 * row read through DBRowReader, a RemoteProcessor object, and dictionaries keyed by column name.
 * Every column name is taken from DATABASE_FIELDS by position, so FromDataRow, ToFields and
 * GetUniqueIdentifierFields all depend on that array's order. FromSource fills only the hardware
 * values and leaves ID, DeviceID and ScanID as they were, so those must be set separately before
 * ToFields yields a complete row. ToRemoteProcessor goes the other way, converting several stored
 * ints to unsigned types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class InventoryProcessorEntity : InventoryGenericEntity, IInventoryGenericEntity, IInventoryEntity
	{
		/// <summary>
		/// Takes every value from the row, ID included, so no new Guid is generated here and the
		/// empty-string defaults of the parameterless constructor are not applied.
		/// </summary>
		public InventoryProcessorEntity(DataRow row)
		{
			FromDataRow(row);
		}

		/// <summary>
		/// DefaultValue attributes on the properties only describe a default and assign nothing, so
		/// the strings are set to empty here explicitly. Each new instance gets a fresh Guid as ID,
		/// while DeviceID and ScanID keep their default until a caller sets them.
		/// </summary>
		public InventoryProcessorEntity() : base()
		{
			CurrentClockSpeedMac = string.Empty;
			Description = string.Empty;
			ID = Guid.NewGuid();
			L2CacheSizeMac = string.Empty;
			L3CacheSizeMac = string.Empty;
			Manufacturer = string.Empty;
			Name = string.Empty;
			SocketDesignation = string.Empty;
		}

		/// <summary>
		/// Members refer to these names by index, so inserting or reordering an entry changes which
		/// property reads or writes which column. Index 0 is the key column that IDFieldName
		/// returns and that ToFields leaves out.
		/// </summary>
		private static readonly string[] DATABASE_FIELDS = {
			"ID",
			"DeviceID",
			"ScanID",
			"AddressWith",
			"Architecture",
			"CpuStatus",
			"CurrentClockSpeed",
			"CurrentClockSpeedMac",
			"CurrentVoltage",
			"Description",
			"ExtClock",
			"L2CacheSize",
			"L2CacheSizeMac",
			"L2CacheSpeed",
			"L3CacheSize",
			"L3CacheSizeMac",
			"L3CacheSpeed",
			"Manufacturer",
			"MaxClockSpeed",
			"Name",
			"NumberOfCores",
			"NumberOfLogicalProcessors",
			"SocketDesignation"
		};

		public string IDFieldName => DATABASE_FIELDS[0];

		public string TableName => "InventoryScanProcessor";

		/// <summary>
		/// Integer columns are read through DBRowReader.GetInt with 0 passed as the fallback.
		/// String columns use GetString, which is given no fallback.
		/// </summary>
		public void FromDataRow(DataRow row)
		{
			ID = DBRowReader.GetGuid(row, DATABASE_FIELDS[0]);
			DeviceID = DBRowReader.GetGuid(row, DATABASE_FIELDS[1]);
			ScanID = DBRowReader.GetGuid(row, DATABASE_FIELDS[2]);
			AddressWidth = DBRowReader.GetInt(row, DATABASE_FIELDS[3], 0);
			Architecture = DBRowReader.GetInt(row, DATABASE_FIELDS[4], 0);
			CpuStatus = DBRowReader.GetInt(row, DATABASE_FIELDS[5], 0);
			CurrentClockSpeed = DBRowReader.GetInt(row, DATABASE_FIELDS[6], 0);
			CurrentClockSpeedMac = DBRowReader.GetString(row, DATABASE_FIELDS[7]);
			CurrentVoltage = DBRowReader.GetInt(row, DATABASE_FIELDS[8], 0);
			Description = DBRowReader.GetString(row, DATABASE_FIELDS[9]);
			ExtClock = DBRowReader.GetInt(row, DATABASE_FIELDS[10], 0);
			L2CacheSize = DBRowReader.GetInt(row, DATABASE_FIELDS[11], 0);
			L2CacheSizeMac = DBRowReader.GetString(row, DATABASE_FIELDS[12]);
			L2CacheSpeed = DBRowReader.GetInt(row, DATABASE_FIELDS[13], 0);
			L3CacheSize = DBRowReader.GetInt(row, DATABASE_FIELDS[14], 0);
			L3CacheSizeMac = DBRowReader.GetString(row, DATABASE_FIELDS[15]);
			L3CacheSpeed = DBRowReader.GetInt(row, DATABASE_FIELDS[16], 0);
			Manufacturer = DBRowReader.GetString(row, DATABASE_FIELDS[17]);
			MaxClockSpeed = DBRowReader.GetInt(row, DATABASE_FIELDS[18], 0);
			Name = DBRowReader.GetString(row, DATABASE_FIELDS[19]);
			NumberOfCores = DBRowReader.GetInt(row, DATABASE_FIELDS[20], 0);
			NumberOfLogicalProcessors = DBRowReader.GetInt(row, DATABASE_FIELDS[21], 0);
			SocketDesignation = DBRowReader.GetString(row, DATABASE_FIELDS[22]);
		}

		/// <summary>
		/// Convert.ToUInt16 and Convert.ToUInt32 throw OverflowException for values outside the
		/// target range, for example an Architecture of -1 or 70000, or a negative NumberOfCores.
		/// Every other property is copied unchanged.
		/// </summary>
		public RemoteProcessor ToRemoteProcessor() => new RemoteProcessor()
		{
			AddressWidth = AddressWidth,
			Architecture = Convert.ToUInt16(Architecture),
			CpuStatus = CpuStatus,
			CurrentClockSpeed = Convert.ToUInt32(CurrentClockSpeed),
			CurrentClockSpeedMac = CurrentClockSpeedMac,
			CurrentVoltage = CurrentVoltage,
			Description = Description,
			ExtClock = ExtClock,
			L2CacheSize = L2CacheSize,
			L2CacheSizeMac = L2CacheSizeMac,
			L2CacheSpeed = L2CacheSpeed,
			L3CacheSize = L3CacheSize,
			L3CacheSizeMac = L3CacheSizeMac,
			L3CacheSpeed = L3CacheSpeed,
			Manufacturer = Manufacturer,
			MaxClockSpeed = MaxClockSpeed,
			Name = Name,
			NumberOfCores = Convert.ToUInt32(NumberOfCores),
			NumberOfLogicalProcessors = Convert.ToUInt32(NumberOfLogicalProcessors),
			SocketDesignation = SocketDesignation
		};

		/// <summary>
		/// Matches the same processor across scans by device, architecture, manufacturer, name and
		/// core count. ID and ScanID are left out, so two scans of an unchanged processor give
		/// equal key values.
		/// </summary>
		public override Dictionary<string, object> GetUniqueIdentifierFields()
		{
			return new Dictionary<string, object>
			{
				{ DATABASE_FIELDS[1], DeviceID },
				{ DATABASE_FIELDS[4], Architecture },
				{ DATABASE_FIELDS[17], Manufacturer },
				{ DATABASE_FIELDS[19], Name },
				{ DATABASE_FIELDS[20], NumberOfCores }
			};
		}

		public override void FromSource(object source)
		{
			// A null source, or any object that is not a RemoteProcessor, makes the as-cast yield
			// null and raises InvalidInventoryParameterException before any property changes.
			RemoteProcessor processor = source as RemoteProcessor;
			if (processor == null)
			{
				throw new InvalidInventoryParameterException();
			}

			AddressWidth = processor.AddressWidth;
			Architecture = processor.Architecture;
			CpuStatus = processor.CpuStatus;
			// Convert.ToInt32 throws OverflowException when the source value exceeds int.MaxValue
			// (2147483647). The same applies to the two processor counts below.
			CurrentClockSpeed = Convert.ToInt32(processor.CurrentClockSpeed);
			CurrentClockSpeedMac = processor.CurrentClockSpeedMac;
			CurrentVoltage = processor.CurrentVoltage;
			Description = processor.Description;
			ExtClock = processor.ExtClock;
			L2CacheSize = processor.L2CacheSize;
			L2CacheSizeMac = processor.L2CacheSizeMac;
			L2CacheSpeed = processor.L2CacheSpeed;
			L3CacheSize = processor.L3CacheSize;
			L3CacheSizeMac = processor.L3CacheSizeMac;
			L3CacheSpeed = processor.L3CacheSpeed;
			Manufacturer = processor.Manufacturer;
			MaxClockSpeed = processor.MaxClockSpeed;
			Name = processor.Name;
			NumberOfCores = Convert.ToInt32(processor.NumberOfCores);
			NumberOfLogicalProcessors = Convert.ToInt32(processor.NumberOfLogicalProcessors);
			SocketDesignation = processor.SocketDesignation;
		}

		/// <summary>
		/// Lists every column except ID at index 0, in array order, pairing each name with its
		/// current property value.
		/// </summary>
		public override Dictionary<string, object> ToFields()
		{
			return new Dictionary<string, object>
			{
				{ DATABASE_FIELDS[1], DeviceID },
				{ DATABASE_FIELDS[2], ScanID },
				{ DATABASE_FIELDS[3], AddressWidth },
				{ DATABASE_FIELDS[4], Architecture },
				{ DATABASE_FIELDS[5], CpuStatus },
				{ DATABASE_FIELDS[6], CurrentClockSpeed },
				{ DATABASE_FIELDS[7], CurrentClockSpeedMac },
				{ DATABASE_FIELDS[8], CurrentVoltage },
				{ DATABASE_FIELDS[9], Description },
				{ DATABASE_FIELDS[10], ExtClock },
				{ DATABASE_FIELDS[11], L2CacheSize },
				{ DATABASE_FIELDS[12], L2CacheSizeMac },
				{ DATABASE_FIELDS[13], L2CacheSpeed },
				{ DATABASE_FIELDS[14], L3CacheSize },
				{ DATABASE_FIELDS[15], L3CacheSizeMac },
				{ DATABASE_FIELDS[16], L3CacheSpeed },
				{ DATABASE_FIELDS[17], Manufacturer },
				{ DATABASE_FIELDS[18], MaxClockSpeed },
				{ DATABASE_FIELDS[19], Name },
				{ DATABASE_FIELDS[20], NumberOfCores },
				{ DATABASE_FIELDS[21], NumberOfLogicalProcessors },
				{ DATABASE_FIELDS[22], SocketDesignation }
			};
		}

		/// <summary>
		/// Hands the base class the same ordered column list that the index lookups in this class
		/// rely on.
		/// </summary>
		protected override string[] GetDatabaseFields() => DATABASE_FIELDS;


		[DefaultValue(0)]
		public int AddressWidth { get; set; }

		[DefaultValue(0)]
		public int Architecture { get; set; }

		[DefaultValue(0)]
		public int CpuStatus { get; set; }

		[DefaultValue(0)]
		public int CurrentClockSpeed { get; set; }

		[DefaultValue("")]
		public string CurrentClockSpeedMac { get; set; }

		[DefaultValue(0)]
		public int CurrentVoltage { get; set; }

		[DefaultValue("")]
		public string Description { get; set; }

		public Guid DeviceID { get; set; }

		[DefaultValue(0)]
		public int ExtClock { get; set; }

		public Guid ID { get; set; }

		[DefaultValue(0)]
		public int L2CacheSize { get; set; }

		[DefaultValue("")]
		public string L2CacheSizeMac { get; set; }

		[DefaultValue(0)]
		public int L2CacheSpeed { get; set; }

		[DefaultValue(0)]
		public int L3CacheSize { get; set; }

		[DefaultValue("")]
		public string L3CacheSizeMac { get; set; }

		[DefaultValue(0)]
		public int L3CacheSpeed { get; set; }

		[DefaultValue("")]
		public string Manufacturer { get; set; }

		[DefaultValue(0)]
		public int MaxClockSpeed { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		[DefaultValue(0)]
		public int NumberOfCores { get; set; }

		[DefaultValue(0)]
		public int NumberOfLogicalProcessors { get; set; }

		public Guid ScanID { get; set; }

		[DefaultValue("")]
		public string SocketDesignation { get; set; }
	}
}
