/*
 * Holds one installed display driver string that belongs to a video adapter, with its own ID and
 * links to the adapter and to the scan.
 */
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class InventoryVideoInstalledDriverEntity : IInventoryEntity
	{
		public InventoryVideoInstalledDriverEntity(DataRow row)
		{
			FromDataRow(row);
		}

		/// <summary>
		/// A new entity gets a fresh ID and an empty driver string. InventoryVideoAdapterID and
		/// ScanID stay Guid.Empty until they are set or read from a row.
		/// </summary>
		public InventoryVideoInstalledDriverEntity()
		{
			this.ID = System.Guid.NewGuid();
			this.InstalledDriver = string.Empty;
		}

		public string TableName
		{
			get
			{
				// Installed drivers are stored in their own table, linked to the adapter by InventoryVideoAdapterID.
				return "InventoryVideoInstalledDriver"; //NOCONSTLOCCHK
			}
		}

		public void FromDataRow(DataRow row)
		{
			this.ID = row.GetValueEx<Guid>("ID");
			this.InventoryVideoAdapterID = row.GetValueEx<Guid>("InventoryVideoAdapterID");
			this.ScanID = row.GetValueEx<Guid>("ScanID");
			this.InstalledDriver = row.GetValueEx<string>("InstalledDriver");
		}

		[DefaultValue("")]
		public string InstalledDriver { get; set; }

		public Guid ID { get; set; }

		public Guid InventoryVideoAdapterID { get; set; }

		public Guid ScanID { get; set; }
	}
}
