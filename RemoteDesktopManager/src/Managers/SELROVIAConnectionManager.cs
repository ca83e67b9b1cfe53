/*
 * Tracks recently used entries per data source and resolves them to connections for display. The
 * list is cached in selroviaItem and rebuilt whenever the current data source ID changes. Remote
 * data sources load and push entries through ConnectionManager.DataSource.SELROVIA; DisableRemote
 * turns off the loading and the pushing. Local data sources load the list from the SELROVIA file
 * and write it back. Add trims the stored list to twice SELROVIAMaxItem, and SELROVIADetails
 * returns at most SELROVIAMaxItem entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class SELROVIAConnectionManager
	{
		public static bool Disabled { get; set; }

        public static bool DisableRemote { get; set; }

		public static bool IsCurrent
		{
			get
			{
				return UIManager.ViewMode == ViewMode.SELROVIA;
			}
		}

        /// <summary>
        /// Returns at most SELROVIAMaxItem entries and an empty array when that option is below 1.
        /// Entries missing from the current repository are removed after the loop. Entries from
        /// other repositories are rebuilt from their stored data.
        /// </summary>
        public static SELROVIAConnectionDetail[] SELROVIADetails
		{
			get
			{
				if (OptionManager.Options.SELROVIAMaxItem < 1)
				{
					return new SELROVIAConnectionDetail[0];
				}
                List<SELROVIAConnectionDetail> recentList = new List<SELROVIAConnectionDetail>();

                SELROVIAItem selrovia = SELROVIA;
                List<SELROVIAConnection> selroviaConnections = selrovia.SELROVIAConnections.ToList();
                List<string> toRemove = new List<string>();

				// A connection missing from the current repository is taken as deleted and queued
				// for removal. One from another repository is rebuilt from the stored entry
				// instead.
				foreach (var mrUconnection in selroviaConnections)
				{
					var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(mrUconnection.ID);

					if (connection == null)
					{
						//Handling the case of remote DataSource where connection might not be loaded.
						if (RepositoryManager.IsCurrentRepository(selrovia.DataSourceID.ToString(), mrUconnection.Repository))
						{
							toRemove.Add(mrUconnection.ID);
							continue;
						}

						connection = mrUconnection.CreateConnection();
					}

					var SELROVIAConnectionDetail = new SELROVIAConnectionDetail
					{
						Connection = connection,
						Date = mrUconnection.Date
					};

					recentList.Add(SELROVIAConnectionDetail);

					// Stops once the display limit is reached, so entries past it are not looked
					// up.
					if (recentList.Count >= OptionManager.Options.SELROVIAMaxItem)
					{
						break;
					}
				}

				// Removals run after the loop, and each Remove also saves the file.
				foreach (var id in toRemove)
				{
					Remove(id);
				}

				return recentList.ToArray();
			}
		}

		/// <summary>
		/// Keeps twice the shown count, e.g. SELROVIAMaxItem 10 keeps 20, so entries skipped in
		/// SELROVIADetails can still leave a full list.
		/// </summary>
		private static int MaxBufferSize
		{
			get
			{
				return OptionManager.Options.SELROVIAMaxItem*2;
			}
		}

		private static SELROVIAItem SELROVIA
		{
			get
			{
                // The cache is reused only while it belongs to the current data source. Switching
                // data sources reloads it.
                Guid DSId = ConnectionManager.DataSource.ID;

				if (selroviaItem != null && selroviaItem.DataSourceID == DSId)
				{
					return selroviaItem;
				}

				if (IsRemote())
				{
					selroviaItem = CreateSelroviaItem(DSId);

                    // With DisableRemote set, a remote list starts empty.
                    if (!DisableRemote)
                    {
                        selroviaItem.SELROVIAConnectionArray = ConnectionManager.DataSource.SELROVIA.GetMRUs().ToArray();
                    }

                    return selroviaItem;
				}

                string currentSelroviaFile = FileService.CurrentSelroviaFileName;

                // A missing or unreadable file gives an empty list for this data source. Read
                // errors are only logged.
                if (File.Exists(currentSelroviaFile))
                {
                    try
                    {
                        selroviaItem = SerializationManager.LoadObjectFromFile<SELROVIAItem>(currentSelroviaFile, true);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e);
                        selroviaItem = CreateSelroviaItem(DSId);
                    }
                }
                else
                {
                    selroviaItem = CreateSelroviaItem(DSId);
                }

				return selroviaItem;
			}
		}

        private static SELROVIAItem selroviaItem = null;

        public static void Add(Connection connection)
		{
			if (Disabled)
			{
				return;
			}

			// Nothing is recorded when no data source is set, the maximum is below 1, the
			// connection is null, or its type is Open.
			if (ConnectionManager.DataSource == null 
                || OptionManager.Options.SELROVIAMaxItem < 1 
                || connection == null 
                || connection.ConnectionType == ConnectionType.Open)
			{
				return;
			}

            // Removing first means that a connection already in the list appears only once after
            // Add. Trimming then drops entries from the end until at most MaxBufferSize remain.
            // For example, 21 entries with SELROVIAMaxItem 10 shrink to 20.
            SELROVIAItem selrovia = SELROVIA;
			selrovia.Remove(connection.IDString);
			selrovia.Add(connection);

			while (selrovia.SELROVIAConnections.Count > MaxBufferSize)
			{
				selrovia.SELROVIAConnections.RemoveAt(selrovia.SELROVIAConnections.Count - 1);
			}

			// Remote lists are pushed to the data source, and only local lists are written to the
			// SELROVIA file.
			if (IsRemote())
			{
				if (!DisableRemote)
				{
					ConnectionManager.DataSource.SELROVIA.AddSELROVIA(connection);
				}
			}
			else
			{
				Save();
			}
		}

		public static void Clear()
		{
			SELROVIA.Clear();

			// Remote lists are cleared at the data source, and local ones by saving the now-empty
			// list to the file.
			if (IsRemote())
			{
				ConnectionManager.DataSource.SELROVIA.ClearMRUs();
			}
			else
			{
				Save();
			}
		}

        /// <summary>
        /// Only applies in SELROVIA view. A missing entry is removed from the list and the user is told.
        /// </summary>
        public static bool IsSelectedConnectionDeleted(string connectionID)
		{
			if (IsCurrent && EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID) == null)
			{
				Remove(connectionID);
				UIManager.ShowMessage(MsgResources.EntryNotFound);

				return true;
			}

			return false;
		}

        public static void Remove(string connectionID)
		{
			SELROVIA.Remove(connectionID);
			Save();
		}

        private static SELROVIAItem CreateSelroviaItem(Guid dataSourceId)
		{
			var selrovia = new SELROVIAItem {DataSourceID = dataSourceId };
			return selrovia;
		}

		private static bool IsRemote()
		{
			return ConnectionManager.DataSource.SELROVIA.IsRemote;
		}

		/// <summary>
		/// Write errors are logged and not passed on to Add, Clear or Remove.
		/// </summary>
		private static void Save()
		{
			try
			{
                SerializationManager.SaveObjectToFile(FileService.CurrentSelroviaFileName, SELROVIA);
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}
		}
	}
}
