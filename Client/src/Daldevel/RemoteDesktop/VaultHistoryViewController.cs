/*
 * Shows the change history of one repository and lets the user compare two history entries or
 * revert a repository to one of them. RefreshHistory loads the records for the stored id from the
 * data source log, BuildTable wraps each in a VaultHistoryEntityModel and hands them to the
 * acArray array controller, and SelectionIndexesChanged copies the first selected row into
 * exported properties whose setters raise key-value change notifications for bindings. The Compare
 * button turns the two selected entries' settings into diff HTML for a compare view. The Revert
 * button copies the selected entry onto the selected repository, saves it, reloads the history and
 * rebuilds the repository pop-up list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktop;

[Register("VaultHistoryViewController")]
public partial class VaultHistoryViewController : Client.BaseViewController
{
	/// <summary>
	/// Wraps a repository for the repository pop-up; only Name is exported, so it is the only key
	/// bindings can read from it.
	/// </summary>
	private class PopUpRepositoryModel : NSObject
	{
		public PopUpRepositoryModel(RepositoryEntity entity)
		{
			this.Entity = entity;
		}

		[Export("name")]
		public string Name => this.Entity.Name;
		public string CreationDate => this.Entity.CreationDate.ToString();
		public RepositoryEntity Entity { get; private set; }
		public string Id => this.Entity.IDString;
	}

	/// <summary>
	/// Wraps one history record for the array controller; every getter reads straight from the
	/// wrapped entity, so nothing is cached.
	/// </summary>
	private class VaultHistoryEntityModel : NSObject
	{
		public VaultHistoryEntityModel(RepositoryHistoryEntity entity)
		{
			this.RepositoryHistoryEntity = entity;
		}

		[Export("description")]
		public string Description => this.RepositoryHistoryEntity.Description;

		[Export("historyType")]
		public string HistoryType
		{
			get
			{
				string historyType = string.Empty;

				switch (this.RepositoryHistoryEntity.HistoryType)
				{
					case "U":
						historyType = UIResources.lblUpdate;
						break;
					case "I":
						historyType = UIResources.lblInsert;
						break;
					case "D":
						historyType = UIResources.lblDelete;
						break;
				}

				return historyType;
			}
		}

		[Export("loggedUsername")]
		public string LoggedUsername => this.RepositoryHistoryEntity.ModifiedLoggedUserName;

		[Export("modifiedDate")]
		public string ModifiedDate => this.RepositoryHistoryEntity.ModifiedDate.ToString();

		[Export("name")]
		public string Name => this.RepositoryHistoryEntity.Name;

		public RepositoryHistoryEntity RepositoryHistoryEntity { get; private set; }
		/// <summary>
		/// Not exported, so bindings cannot read it; Compare and Revert use it directly.
		/// </summary>
		public string repositorySettings => this.RepositoryHistoryEntity.RepositorySettings;

		/// <summary>
		/// Export makes these private members readable by bindings; the values are turned into text
		/// with ToString.
		/// </summary>
		[Export("eventProcessed")]
		private string EventProcessed => this.RepositoryHistoryEntity.EventProcessed.ToString();

		[Export("isAllowedOffline")]
		private string IsAllowedOffline => this.RepositoryHistoryEntity.IsAllowedOffline.ToString();
	}

	/// <summary>
	/// Backing fields for the exported detail properties; write them through the properties so
	/// observers are notified.
	/// </summary>
	private string creationDate;

	private string description;

	/// <summary>
	/// Last history loaded for id; BuildTable iterates it, so it must be non-null when that runs.
	/// </summary>
	private RepositoryHistoryEntity[] entities;

	private string historyType;

	private string id;

	private string loggedUsername;

	private string modificationDate;

	private string repositoryName;

	/// <summary>
	/// Extra dialog buttons, exposed through AdditionalDialogControls.
	/// </summary>
	private readonly NSButton butCompare = new NSButton();

	private readonly NSButton butRevert = new NSButton();

	/// <summary>
	/// Null until the AvailableRepositories getter first builds it.
	/// </summary>
	private Foundation.NSArray availableRepositories = null;

	public VaultHistoryViewController(ObjCRuntime.NativeHandle handle)
		: base(handle) { }

	[Export("initWithCoder:")]
	public VaultHistoryViewController(NSCoder coder)
		: base(coder) { }

	/// <summary>
	/// Loads the VaultHistoryView nib and keeps the repository id that RefreshHistory converts with
	/// ToGuid.
	/// </summary>
	public VaultHistoryViewController(ConnectionEngine engine, string id)
		: base(engine, "VaultHistoryView", NSBundle.MainBundle)
	{
		this.id = id;
	}

	public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { this.butRevert, this.butCompare };

	/// <summary>
	/// Set to the saved repository after a successful revert; stays null otherwise.
	/// </summary>
	public RepositoryEntity RevertedRepository { get; private set; }
	public new VaultHistoryView View => (VaultHistoryView)base.View;

	[Export("availableRepositories")]
	private NSArray AvailableRepositories
	{
		get
		{
			// The first read builds the list without change notifications; later reads return the
			// same array until the setter replaces it.
			if (this.availableRepositories == null)
			{
				var repositories = this.Engine.DataSource.Context.Repositories;
				var v = new List<PopUpRepositoryModel>();

				foreach (var repository in repositories)
					v.Add(new PopUpRepositoryModel(repository));

				this.availableRepositories = NSArray.FromNSObjects(v.ToArray());
			}

			return this.availableRepositories;
		}
		set
		{
			// The change notifications let a bound pop-up reload when a new array is assigned.
			this.WillChangeValue("availableRepositories");
			this.availableRepositories = value;
			this.DidChangeValue("availableRepositories");
		}
	}

	[Export("repositoryCreationDate")]
	private string CreationDate
	{
		get
		{
			return this.creationDate;
		}
		set
		{
			this.WillChangeValue("repositoryCreationDate");
			this.creationDate = value;
			this.DidChangeValue("repositoryCreationDate");
		}
	}

	[Export("description")]
	private string Description
	{
		get
		{
			return this.description;
		}
		set
		{
			this.WillChangeValue("description");
			this.description = value;
			this.DidChangeValue("description");
		}
	}

	[Export("historyType")]
	private string HistoryType
	{
		get
		{
			return this.historyType;
		}
		set
		{
			this.WillChangeValue("historyType");
			this.historyType = value;
			this.DidChangeValue("historyType");
		}
	}

	[Export("loggedUsername")]
	private string LoggedUsername
	{
		get
		{
			return this.loggedUsername;
		}
		set
		{
			this.WillChangeValue("loggedUsername");
			this.loggedUsername = value;
			this.DidChangeValue("loggedUsername");
		}
	}

	[Export("modificationDate")]
	private string ModificationDate
	{
		get
		{
			return this.modificationDate;
		}
		set
		{
			this.WillChangeValue("modificationDate");
			this.modificationDate = value;
			this.DidChangeValue("modificationDate");
		}
	}

	[Export("repositoryName")]
	private string RepositoryName
	{
		get
		{
			return this.repositoryName;
		}
		set
		{
			this.WillChangeValue("repositoryName");
			this.repositoryName = value;
			this.DidChangeValue("repositoryName");
		}
	}

	/// <summary>
	/// First selected history row, or null when nothing is selected or the first selected object is
	/// not a history model.
	/// </summary>
	private VaultHistoryEntityModel SelectedVaultHistory
	{
		get
		{
			if (this.acArray.SelectedObjects.IsNullOrEmpty())
				return null;

			var history = this.acArray.SelectedObjects[0] as VaultHistoryEntityModel;
			return history;
		}
	}

	/// <summary>
	/// Assigning a new array as Content replaces every row rather than appending to the old ones.
	/// </summary>
	private void BuildTable()
	{
		var content = new NSMutableArray();

		foreach (var entity in this.entities)
			content.Add(new VaultHistoryEntityModel(entity));

		this.acArray.Content = content;
	}

	private void butCompare_Click(object sender, EventArgs args)
	{
		// Comparison runs only with exactly two rows selected; any other count does nothing.
		if (this.acArray.SelectedObjects.Length == 2)
		{
			var selectedItems = new List<VaultHistoryEntityModel>();

			foreach (var item in this.acArray.SelectedObjects)
			{
				if (item is VaultHistoryEntityModel)
					selectedItems.Add(item as VaultHistoryEntityModel);
			}

			var left = selectedItems[0];

			if (left == null)
				return;

			var right = selectedItems[1];

			if (right == null)
				return;

			// The two entries' stored settings are diffed, each side titled as name, dash,
			// modification date, e.g. "Main - " followed by that entry's date text.
			var leftHtml = left.repositorySettings;
			var rightHtml = right.repositorySettings;
			var leftTitle = $"{left.Name} - {left.ModifiedDate}";
			var rightTitle = $"{right.Name} - {right.ModifiedDate}";
			// The text of the embedded DiffPlex.htm resource is passed to the generator along with
			// both titled sides.
			var filename = ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm");
			var html = DiffPlexHelper.GenerateDiffHtml(leftTitle, leftHtml, rightTitle, rightHtml, filename);

			UIService.ShowCompareView(this.Engine, html);
		}
	}

	private void butRevert_Click(object sender, EventArgs args)
	{
		// The pop-up list is rebuilt after Revert, also when Revert only showed a warning.
		this.Revert();
		this.HackishUglyPopUpRefresh();
	}

	private void HackishUglyPopUpRefresh()
	{
		// Rebuilds the repository models and assigns them through the AvailableRepositories
		// setter, which, unlike the lazy getter, raises change notifications so the bound pop-up
		// redraws.
		var repositories = this.Engine.DataSource.Context.Repositories;
		var v = new List<PopUpRepositoryModel>();

		foreach (var repository in repositories)
			v.Add(new PopUpRepositoryModel(repository));

		this.AvailableRepositories = NSArray.FromNSObjects(v.ToArray());
	}

	private void RefreshHistory()
	{
		// When the log returns null, the table keeps its previous rows.
		this.entities = this.Engine.DataSource.Log.GetRepositoryHistory(this.id.ToGuid());
		if (this.entities != null)
			this.BuildTable();
	}

	private void Revert()
	{
		var selectedHistory = this.SelectedVaultHistory;
		var selectedRepository = this.SelectedRepository?.Entity;

		// Both a history row and a repository must be selected; otherwise only a warning is shown.
		if (selectedHistory == null || selectedRepository == null)
			UIService.ShowWarningMessage(MsgResources.UnableToRevertTheRepository, false);
		else
		{
			// Name, description and settings are copied from the history entry and the
			// modification time is set to now before saving.
			selectedRepository.Name = selectedHistory.Name;
			selectedRepository.Description = selectedHistory.Description;
			selectedRepository.RepositorySettingsValue = selectedHistory.repositorySettings;
			selectedRepository.ModifiedDate = DateTime.Now;
			this.Engine.DataSource.Security.SaveRepository(selectedRepository, null);
			this.RevertedRepository = selectedRepository;

			UIManager.ShowMessage(MsgResources.TheRepositoryHasBeenReverted);
			// Reloading afterwards shows the history as it stands after the save.
			this.RefreshHistory();
		}
	}

	private void SelectionIndexesChanged()
	{
		var selectedHistory = this.SelectedVaultHistory;

		// With nothing selected, the detail fields and the Compare button keep their last state.
		if (selectedHistory == null)
			return;

		// Compare is enabled only for exactly two selected rows, while the detail fields show the
		// first selected one.
		this.butCompare.Enabled = this.acArray.SelectedObjects.Length == 2;
		this.HistoryType = selectedHistory.HistoryType;
		this.ModificationDate = selectedHistory.ModifiedDate;
		this.LoggedUsername = selectedHistory.LoggedUsername;
		this.Description = selectedHistory.Description;
		this.RepositoryName = selectedHistory.Name;
	}

	[Outlet]
	private NSArrayController acArray { get; set; }

	[Outlet]
	private Client.HeaderView hvHeader { get; set; }

	/// <summary>
	/// Disposes each outlet that is set and clears it, so a second call finds nothing left to
	/// dispose.
	/// </summary>
	private void ReleaseDesignerOutlets()
	{
		if (this.acArray != null)
		{
			this.acArray.Dispose();
			this.acArray = null;
		}

		if (this.hvHeader != null)
		{
			this.hvHeader.Dispose();
			this.hvHeader = null;
		}
	}
}
