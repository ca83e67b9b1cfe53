/*
 * Opens a data source file as an AppKit document. ReadFromUrl records the path, then
 * MakeWindowControllers imports the data sources from it, adds them to the saved options,
 * refreshes the main window's list and may switch the connection to the first one before closing.
 * No window is shown for the document.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.IO;
using Daldevel.Utils;

namespace Client
{
	[Register("DataSourceDocument")]
	public class DataSourceDocument : NSDocument
	{
		#region Variables
		private string filename;

		#endregion Variables

		#region Constructor

		public DataSourceDocument(IntPtr handle) : base (handle)
		{
		}

		#endregion Constructor

		/// <summary>
		/// Returning null means the document has no nib of its own.
		/// </summary>
		public override string WindowNibName
		{
			get
			{
				return null;
			}
		}

		public override void MakeWindowControllers()
		{
			BaseConnectionDataSource reffDataSource = null;
			BaseConnectionDataSource[] dataSources = Kernel.ImportExportService.ImportDataSource(filename);

			if (!ArrayUtils.IsNullOrEmpty(dataSources))
			{
				reffDataSource = dataSources[0];

				// Save the data sources
				foreach (BaseConnectionDataSource dataSource in dataSources)
				{
					// Each imported source gets a new Guid and loses its default flag before it is
					// stored.
					dataSource.ID = Guid.NewGuid();
					dataSource.IsDefault = false;
				}
				OptionManager.Options.DataSourceList.AddRange(dataSources);
				OptionManager.SaveOptions(false);

				// Connect to the first one
				bool shouldConnect = (reffDataSource != null && ConnectionManager.DataSource.ID != reffDataSource.ID);

				// The flag is raised during the refresh only when a switch to the imported source
				// will follow; the finally block clears it even if RefreshDataSources throws.
				Kernel.DataSourceService.DisableDataSourceChanged = shouldConnect;
				try
				{
					UIManager.FrmMain.RefreshDataSources();
				}
				finally
				{
					Kernel.DataSourceService.DisableDataSourceChanged = false;
				}

				if (shouldConnect)
				{
					Kernel.ConnectionService.DataSource = reffDataSource;
				}
			}

			// Close runs whether or not anything was imported, so the document never stays open.
			this.Close();
		}

		public override bool ReadFromUrl(NSUrl url, string typeName, out NSError outError)
		{
			if (url != null)
			{
				this.filename = url.Path;
				if (File.Exists(this.filename))
				{
					outError = null;
					return true;
				}
			}

			// The path is kept even when the file is missing, but reading then fails with an
			// OSStatus-domain error.
			outError = NSError.FromDomain(NSError.OsStatusErrorDomain, -4);
			return false;
		}

	}
}
