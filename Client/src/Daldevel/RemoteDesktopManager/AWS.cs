/*
 * Defines a native view and its controller for editing a business unit's name, description, type
 * and the repositories that belong to it. The controller exposes its state to Cocoa bindings
 * through exported key-value properties that raise change notifications. AwakeFromNib fills the
 * header and builds the repository list, wrapping each repository in a bindable RepositoryModel
 * whose Selected flag starts from the repository's current unit. OnBeforeOKClick validates the
 * name, copies the edited values onto the business unit entity, then writes each repository's
 * membership back and saves it.
 */
using System;
using Client;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace daldevel.RemoteDesktopManager
{
	[Register ("BusinessUnitInfoView")]
	public class BusinessUnitInfoView : BaseView
	{
		public BusinessUnitInfoView (NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public BusinessUnitInfoView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("BusinessUnitInfoViewController")]
	public class BusinessUnitInfoViewController : BaseViewController
	{
		/// <summary>
		/// Tab descriptors for binding: each dictionary carries a localized "title" and a
		/// zero-based "index", the general label at 0 and the vault label at 1.
		/// </summary>
		private readonly NSDictionary[] tabs = new NSDictionary[] {
			NSDictionary.FromObjectsAndKeys(new NSObject[]{ new NSString (Daldevel.RemoteDesktopManager.Properties.UIResources.lblGeneral), new NSNumber(0) }, new NSString[]{new NSString("title"), new NSString("index")}),
			NSDictionary.FromObjectsAndKeys(new NSObject[]{ new NSString (Daldevel.RemoteDesktopManager.Properties.UIResources.lblVault), new NSNumber(1) }, new NSString[]{new NSString("title"), new NSString("index")}),
		};

		public BusinessUnitInfoViewController (NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public BusinessUnitInfoViewController (NSCoder coder) : base (coder)
		{
		}

		public new BusinessUnitInfoView View
		{
			get 
			{
				return (BusinessUnitInfoView)base.View;
			}
		}

		private NSArray availableType;
		[Export("availableType")]
		private NSArray AvailableType
		{
			get
			{
				// Built on first read and cached, so bindings get the same array on every later
				// access.
				if (availableType == null)
				{
					availableType = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.BusinessUnitType>(null);
				}
				return availableType;
			}
		}

		private string buDescription;
		[Export("bUDescription")]
		private string BUDescription
		{
			get
			{
				return buDescription;
			}
			set
			{
				// The Will/Did pair must bracket the assignment so key-value observers see the
				// change, and the key must match the Export name.
				this.WillChangeValue("bUDescription");
				buDescription = value;
				this.DidChangeValue("bUDescription");
			}
		}

		private string name;
		[Export("name")]
		private string Name
		{
			get
			{
				return name;
			}
			set
			{
				this.WillChangeValue("name");
				name = value;
				this.DidChangeValue("name");
			}
		}

		/// <summary>
		/// Written only through the write-only selectedType setter and read back in
		/// OnBeforeOKClick.
		/// </summary>
		private Daldevel.RemoteDesktopManager.BusinessUnitType type;
		[Export("selectedType")]
		private Client.Scaffolds.EnumValueModel selectedType 
		{
			set
			{
				this.WillChangeValue("selectedType");
				// A null selection or a value that is not a defined BusinessUnitType falls back to
				// None rather than storing an out-of-range enum.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.BusinessUnitType), value.Value))
				{
					type = Daldevel.RemoteDesktopManager.BusinessUnitType.None;
				}
				else
				{
					type = (Daldevel.RemoteDesktopManager.BusinessUnitType)(int)value.Value;
				}
				this.DidChangeValue("selectedType");
			}
		}

		[Export("tabs")]
		private NSDictionary[] Tabs { 
			get {return tabs; }
		}

		[Outlet]
		private NSArrayController acVault { get; set; }

		[Outlet]
		private Client.HeaderView headerView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardRDMLarge;
			headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblBusinessUnit;
			// Runs here because outlets are connected only after the nib loads, and BuildVaultList
			// writes to the acVault outlet.
			BuildVaultList();
		}

		private readonly BusinessUnitEntity businessUnitEntity;
		public override bool OnBeforeOKClick()
		{
			// The base class can veto first; in that case nothing is validated or saved.
			if (!base.OnBeforeOKClick())
				return false;

			// An empty or whitespace-only name stops here, before the entity or any repository is
			// changed.
			if (string.IsNullOrWhiteSpace(Name))
			{
				Daldevel.RemoteDesktopManager.Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheNameIsRequired);
				return false;
			}

			businessUnitEntity.Name = Name;
			businessUnitEntity.Description = BUDescription;
			businessUnitEntity.Type = this.type;

			// BuildVaultList stored an NSMutableArray as the content, so this reads back the same
			// models that are bound to the list.
			var list = acVault.Content as NSMutableArray;
			foreach(var item in list) 
			{
				if(item == null)
					continue;

				var model = item as RepositoryModel;

				if (model == null)
					continue;

				// Checked repositories join this unit; unchecked ones are cleared only if they
				// currently point at this unit, so links to other units stay untouched.
				if (model.Selected)
				{
					model.Repository.Repository.BusinessUnitID = businessUnitEntity.IDString;
				}
				else
				{
					if (model.Repository.Repository.BusinessUnitID == businessUnitEntity.IDString)
					{
						model.Repository.Repository.BusinessUnitID = string.Empty;
					}
				}

				// Every repository in the list is saved, whether or not its membership changed.
				Daldevel.RemoteDesktopManager.Managers.RepositoryManager.SaveRepository(model.Repository.Repository, null);
			}

			return true;
		}

		/// <summary>
		/// Replaces the controller's content with one fresh RepositoryModel per repository returned
		/// for this engine.
		/// </summary>
		private void BuildVaultList()
		{
			var arr = Daldevel.RemoteDesktopManager.Managers.RepositoryManager.GetAllRepositories(this.Engine, true);

			var els = new NSMutableArray();

			foreach (var item in arr)
			{
				var model = new RepositoryModel(this.Engine, item, businessUnitEntity);
				els.Add(model);
			}
			acVault.Content = els;
		}

		/// <summary>
		/// Disposes each connected outlet and nulls it, so a repeated call does nothing further.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (acVault != null)
			{
				acVault.Dispose();
				acVault = null;
			}
		}

		/// <summary>
		/// Bindable wrapper that exposes a repository's name, description, small image and a
		/// selection flag under key-value keys.
		/// </summary>
		private class RepositoryModel : NSObject
		{
			public RepositoryModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, RepositoryEntity repository, BusinessUnitEntity businessUnitEntity)
			{
				this.Repository = new Client.Scaffolds.RepositoryEntityModel(engine, repository);
				this.BusinessUnit = businessUnitEntity;
				// Starts selected when the repository's unit ID equals this unit's ID, compared
				// ordinally ignoring case, so "AB" matches "ab"; a null ID means not selected.
				this.Selected =  this.Repository.Repository.BusinessUnitID == null ? false : this.Repository.Repository.BusinessUnitID.Equals(this.BusinessUnit.IDString, StringComparison.OrdinalIgnoreCase);
			}

			public BusinessUnitEntity BusinessUnit { get; private set; }

			[Export("name")]
			public string Name
			{
				get
				{
					return this.Repository.Name;
				}
			}

			[Export("repoDescription")]
			public string RepoDescription
			{
				get
				{
					return this.Repository.RepositoryEntityDescription;
				}
			}

			public Client.Scaffolds.RepositoryEntityModel Repository { get; private set; }

			private bool isSelected;
			[Export("selected")]
			public bool Selected
			{
				get
				{
					return this.isSelected;
				}
				set
				{
					// Notifies observers so a bound control shows changes made to Selected in
					// code.
					this.WillChangeValue("selected");
					this.isSelected = value;
					this.DidChangeValue("selected");
				}
			}

			[Export("smallimage")]
			public AppKit.NSImage SmallImage
			{
				get
				{
					return this.Repository.SmallImage;
				}
			}
		}
	}
}
