/*
 * Shows a wizard that maps each exported vault to a target repository and imports the chosen
 * connections into it. LoadView loads the existing repositories, then BuildGrid creates one
 * RDMVaultExportModel row per exported vault, and each row holds its own target and connection
 * subset. The add button appends an unsaved repository to the shared list and refreshes every
 * row's choices. On OK, each mapped row's target is saved once if it is new or imported, then made
 * the current repository. Its selected connections then go to the import routine together with the
 * export's attachments and handbook pages.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CommonCrypto;
using Daldevel.RemoteDesktopManager.CredentialSetProvider;
using Daldevel.RemoteDesktopManager.RPC;
using Foundation;
using ObjCRuntime;
using DialogResult = System.Windows.Forms.DialogResult;
using RemoteDesktopManager.AddOn;

namespace Client
{
	
	/// <summary>
	/// Import multiple vaults view controller.
	/// </summary>
	public partial class ImportMultipleVaultsViewController : BaseViewController
	{
		/// <summary>
		/// Constructor used when creating managed representations of unmanaged objects
		/// </summary>
		/// <param name="handle"></param>
		public ImportMultipleVaultsViewController (NativeHandle handle) : base (handle)
		{
		}

		/// <summary>
		/// Constructor where you must provide a <see cref="Foundation.NSCoder"/>
		/// </summary>
		/// <param name="coder"></param>
		[Export ("initWithCoder:")]
		public ImportMultipleVaultsViewController (NSCoder coder) : base (coder)
		{
		}

		public ImportMultipleVaultsViewController (ConnectionEngine engine, RDMVaultExport[] rdmVaultExports) : base(engine)
		{
			this.vaults = rdmVaultExports;
		}

		/// <summary>
		/// The shared list of repository choices. Rows receive copies of it as arrays, so after it
		/// changes each row must be given a new array.
		/// </summary>
		readonly List<RepositoryEntity> repositoriesList = new List<RepositoryEntity>();
		private readonly RDMVaultExport[] vaults;

		/// <summary>
		/// Bound to the check box; its value is passed to the import call for every row.
		/// </summary>
		[Export("changeIDs")]
		bool ChangeIDs
		{
			get
			{
				return this.changeIDs;
			}
			set
			{
				WillChangeValue("changeIDs");
				this.changeIDs = value;
				DidChangeValue("changeIDs");
			}
		}

		public override void LoadView()
		{
			base.LoadView();

			// Starts empty, so a failed load leaves no repository choices. After the error is
			// shown and the dialog is asked to close, the method still goes on to build the grid.
			RepositoryEntity[] vaults = new RepositoryEntity[0];

			try
			{
				vaults = ConnectionManager.DataSource.Security.GetRepositories(true).Item1;
			}
			catch (System.Exception exception)
			{
				UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
				LogManager.LogSilentErrorWithoutErrorHandling(exception);

				DialogHost.Close(DialogResult.Cancel);
			}

			this.repositoriesList.AddRange(vaults);

			this.BuildGrid();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			try
			{
				var ids = new List<Guid> ();

				foreach (var item in this.importItems)
				{
					// A row is skipped when its export has no vault ID, no target was chosen, or
					// its selection holds no connections.
					if (string.IsNullOrWhiteSpace(item.VaulToImport.VaultID) || item.VaultForImport == null || item.SelectedConnections?.Length < 1)
					{
						continue;
					}

					// Only targets flagged as new or imported are saved, and each at most once.
					// The ID is replaced before the save and recorded after it, so a later row
					// pointing at the same entity finds that ID in ids and skips saving. Existing
					// repositories go straight to ChangeRepository.
					if ((item.VaultForImport.ShowIsImport || item.VaultForImport.ShowIsNew) && !ids.Contains(item.VaultForImport.ID))
					{
						item.VaultForImport.ID = Guid.NewGuid();

						var saveResult = RepositoryManager.SaveRepository(this.Engine, item.VaultForImport);
						switch (saveResult)
						{
							case SaveDataRowResult.Failure:
								UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToSaveRepositoryX, item.VaultForImport.Name));
								// A failed save skips this row's import and leaves the ID
								// unrecorded, so a later row with the same target tries the save
								// again.
								continue;

							case SaveDataRowResult.Add:
								LogManager.LogRepositoryAdded(this.Engine, item.VaultForImport);
								break;
							case SaveDataRowResult.Edit:
								LogManager.LogRepositoryEdited(this.Engine, item.VaultForImport);
								break;
						}

						ids.Add(item.VaultForImport.ID);
					}

					// Makes the target the current repository. The loop below reads the current UI
					// engine's RepositoryID only after this call.
					RepositoryManager.ChangeRepository(this.Engine, item.VaultForImport.ID);
					
					// Get Connection list
					var connections = new List<Connection>();
					foreach (var connection in item.SelectedConnections)
					{
						connection.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
						connections.Add(connection);
					}

					var rdmImport = new RDMImport
					{
						Connections = connections.ToArray(),
						AttachmentItems = item.VaulToImport.RDMExport.AttachmentItems,
						ConnectionHandbookPages = item.VaulToImport.RDMExport.ConnectionHandbookPages
					};

					SessionMenuManager.SelectImportSessionList(this.Engine, null, rdmImport, null, false, this.ChangeIDs);
				}
			}
			catch (Exception exception)
			{
				UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
				LogManager.LogSilentErrorWithoutErrorHandling(exception);
			}

			// Errors are reported and logged, but true is still returned, so the dialog closes.
			// Rows imported before the failure stay imported.
			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// Each row also removes its own button handlers.
			butAddVault.Activated -= butAddVault_Activated;
			foreach (var item in this.importItems)
			{
				item.Release();
			}

			return true;
		}

		#region Private methods

		void BuildGrid()
		{
			var header = new HeaderView();
			header.TranslatesAutoresizingMaskIntoConstraints = false;
			header.Title = UIResources.gbImportMultipleVaultsWizard;
			header.Image = ImageResources.DashboardImportLarge;

			View.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddSubview(header);
			// The header is pinned to the top, left and right edges with a fixed height of 75, and
			// the grid is embedded beneath it.
			header.AddConstraint(NSLayoutConstraint.Create(header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, constant: 75));

			View.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, multiplier: 1, constant: 0),
				NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, multiplier: 1, constant: 0),
				NSLayoutConstraint.Create(header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, multiplier: 1, constant: 0),
			});

			var grid = new UIGrid(Class.Name);

			var topBox = grid.CreateBox(UIResources.lblSettings);

			var chkChangeID = new UICheckBoxCell(UIResources.lblChangeID, 300);
			chkChangeID.NativeButton.Bind("value", this, "changeIDs");
			chkChangeID.TopPadding = 10;
			butAddVault = new UIButtonCell(UIResources.lblAddRepository, 200, false);
			butAddVault.Activated += this.butAddVault_Activated;

			topBox.CreateStandardRow(new UICell[] { chkChangeID, butAddVault });

			var items = new List<RDMVaultExportModel>();
			var mappingBox = grid.CreateBox(UIResources.gbMappings);
			foreach (var vaultExport in this.vaults)
			{
				// Each row gets a snapshot array of the repositories and adds its controls to the
				// mappings box.
				var item = new RDMVaultExportModel(this.Engine, mappingBox, vaultExport, this.repositoriesList.ToArray());
				items.Add(item);
			}

			importItems = items.ToArray();

			grid.EmbedUnder(this.View, header);
		}

		#region Event handlers

		private void butAddVault_Activated(object sender, EventArgs e)
		{
			var repositoryNames = new List<string>();
			foreach (var repository in this.repositoriesList)
			{
				repositoryNames.Add(repository.Name);
			}

			// A null or empty name adds nothing.
			var name = UIService.ShowTextFieldDialog(this.Engine, UIResources.gbNewVault, null, UIResources.lblName);
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			// The repository exists only in memory here. ShowIsNew makes OnBeforeOKClick save it
			// when a row has it as target.
			var newRepository = new RepositoryEntity()
			{
				ID = Guid.NewGuid(),
				Name = name,
				ShowIsNew = true,
			};

			this.repositoriesList.Add(newRepository);

			// Every row gets the new array so its pop-up lists the added repository.
			foreach (var item in this.importItems)
			{
				item.UpdateRepositories(this.repositoriesList.ToArray());
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Wraps a repository for the pop-up: the exported name key supplies the shown text, and
		/// Vault hands the chosen entity back to the row.
		/// </summary>
		private class RepositoryEntityPopUpModel : NSObject
		{
			public RepositoryEntityPopUpModel(RepositoryEntity vault)
			{
				this.Vault = vault;
			}

			public Guid Id => this.Vault.ID;
			public RepositoryEntity Vault
			{
				get;
				private set;
			}

			[Export("name")]
			string Name => this.Vault.Name;
		}

		private UIButtonCell butAddVault;

		private bool changeIDs;

		private ImportMultipleVaultsViewController.RDMVaultExportModel[] importItems;


		private partial class RDMVaultExportModel : NSObject
		{
			private RepositoryEntity[] allVaults;
			private UIButtonCell butBrowse;
			private UIButtonCell butCancel;
			private UIButtonCell butEdit;
			private NSArray availableRepositories = null;
			private bool edited = false;
			/// <summary>
			/// Starts as all of the export's connections converted to import items, so a row that
			/// is never edited imports every item whose Tag is a Connection.
			/// </summary>
			private ImportItem[] selectedItems;
			private RepositoryEntity selectedVault;
			public RDMVaultExportModel(ConnectionEngine engine, UIBox box, RDMVaultExport vaultExport, RepositoryEntity[] allVaults)
			{
				this.Engine = engine;
				this.VaulToImport = vaultExport;
				this.allVaults = allVaults;

				selectedItems = SessionMenuManager.ToImportItems(engine, this.VaulToImport.RDMExport.Connections);

				BuildRow(box);
			}

			public ConnectionEngine Engine { get; set; }


			/// <summary>
			/// Builds a new array on each read, so it is never null. Items whose Tag is not a
			/// Connection are left out.
			/// </summary>
			public Connection[] SelectedConnections
			{
				get
				{
					var result = new List<Connection>();
					foreach (var item in this.selectedItems)
					{
						if (item.Tag is Connection connection)
						{
							result.Add(connection);
						}
					}

					return result.ToArray();
				}
			}

			public RepositoryEntity VaultForImport => this.selectedVault;

			public RDMVaultExport VaulToImport
			{
				get;
				private set;
			}

			[Export("availableRepositories")]
			private NSArray AvailableRepositories
			{
				// Built from allVaults on the first read.
				get
				{
					if (this.availableRepositories == null)
					{
						this.availableRepositories =this.GetRepositories();
					}

					return this.availableRepositories;
				}
				// The assigned value is ignored and the list is rebuilt from allVaults, so
				// allVaults must be updated first, as UpdateRepositories does.
				set
				{
					WillChangeValue("availableRepositories");
					this.availableRepositories = this.GetRepositories();
					DidChangeValue("availableRepositories");
				}
			}

			[Export("selectedVault")]
			private RepositoryEntityPopUpModel SelectedVault
			{
				// Null clears the target, as the cancel handler does, and OnBeforeOKClick then
				// skips this row.
				set
				{
					WillChangeValue("selectedVault");
					if (value == null)
					{
						this.selectedVault = null;
					}
					else
					{
						this.selectedVault = value.Vault;
					}

					DidChangeValue("selectedVault");
				}
			}

			public void Release()
			{
				this.butEdit.Activated -= this.butEdit_Activated;
				this.butBrowse.Activated -= this.butBrowse_Activated;
				this.butCancel.Activated -= this.butCancel_Activated;
			}

			public void UpdateRepositories(RepositoryEntity[] updatedRepositoriesArray)
			{
				this.allVaults = updatedRepositoriesArray;
				this.AvailableRepositories = this.GetRepositories();
			}

			#region Event handlers

			private void butCancel_Activated(object sender, EventArgs e)
			{
				this.SelectedVault = null;
			}

			private void butEdit_Activated(object sender, EventArgs e)
			{
				var import = new ImportItemsViewController(this.Engine);
				// The first edit passes no prior selection. After one confirmed edit, the previous
				// choice is passed back so the dialog reopens with it. The full list is always
				// rebuilt from the export.
				var input = this.edited ? this.selectedItems : null;
				import.LoadItems(SessionMenuManager.ToImportItems(this.Engine, this.VaulToImport.RDMExport.Connections), input);
				try
				{
					// Any result other than OK keeps the earlier selection, and the finally block
					// still releases the dialog.
					if (DialogHelper.RunSheetForController(import) != DialogResult.OK)
					{
						return;
					}

					this.selectedItems = import.SelectedImportItems;

					if (!this.edited)
					{
						this.edited = true;
					}
				}
				finally
				{
					import.Release();
				}
			}

			#endregion

			#region Private methods

			/// <summary>
			/// Each call makes new wrapper objects around the same repository entities.
			/// </summary>
			private NSArray GetRepositories()
			{
				var vaults = new NSMutableArray();

				foreach (RepositoryEntity vault in allVaults)
				{
					vaults.Add(new RepositoryEntityPopUpModel(vault));
				}

				return vaults;
			}

			#endregion
		}
	}
}
