/*
 * Lets the user pick a username source and a username format from two pop-ups that are wired to
 * this controller through Cocoa bindings. Each pop-up takes its options from a cached array of
 * enum values and reads and writes its selection through a KVO property. That property maps
 * between the chosen option object and the public enum field. Choosing a source also sets
 * CanChangeFormat, which enables the format pop-up only when the source is AD.
 */
using System;
using AppKit;
using ConnectionEngine = Daldevel.RemoteDesktopManager.Managers.ConnectionEngine;
using Daldevel.UIGrid;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Security
{
	public class UserSynchronizationParametersViewController : BaseViewController
	{
		/// <summary>
		/// Both fields are written by the KVO setters below. Assigning UsernameSource directly
		/// updates neither CanChangeFormat nor any bound pop-up.
		/// </summary>
		public UserSyncUsernameFormat UsernameFormat;
		public UserSyncUsernameSource UsernameSource;

		public UserSynchronizationParametersViewController(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine)
		{

		}

		/// <summary>
		/// Built on first access and then reused, so every read returns the same array instance.
		/// The object the getter hands to the pop-up therefore comes from the same array the pop-up
		/// is showing.
		/// </summary>
		NSArray availableSyncUsernameFormats;
		[Export("availableSyncUsernameFormats")]
		NSArray AvailableSyncUsernameFormats
		{
			get 
			{
				if (availableSyncUsernameFormats == null)
				{
					availableSyncUsernameFormats = UIHelper.GetEnumValues<UserSyncUsernameFormat>(null);
				}

				return availableSyncUsernameFormats;
			}
		}

		NSArray availableSyncUsernameSources;
		[Export("availableSyncUsernameSources")]
		NSArray AvailableSyncUsernameSources
		{
			get
			{
				if (availableSyncUsernameSources == null)
				{
					availableSyncUsernameSources = UIHelper.GetEnumValues<UserSyncUsernameSource>(null);
				}

				return availableSyncUsernameSources;
			}
		}

		/// <summary>
		/// Bound to the format pop-up's enabled state. It stays false until the syncUsernameSources
		/// setter runs.
		/// </summary>
		bool canChangeFormat;
		[Export("canChangeFormat")]
		bool CanChangeFormat 
		{ 
			get => canChangeFormat; 
			set
			{
				// The will/did notifications let the bound pop-up see the change, because the
				// field is set directly.
				WillChangeValue("canChangeFormat");
				canChangeFormat = value;
				DidChangeValue("canChangeFormat");
			}
		}

		/// <summary>
		/// KVO target for the pop-up's selectedObject. A null or undefined value falls
		/// back to WithoutDomainMachineFQDN instead of throwing.
		/// </summary>
		[Export("syncUsernameFormat")]
		Scaffolds.EnumValueModel SyncUsernameFormatValue
		{
			get
			{
				// A linear scan returns the first option whose Value equals the integer of
				// UsernameFormat, or null if no option matches.
				for (nuint i = 0; i < AvailableSyncUsernameFormats.Count; i++)
				{
					var item = AvailableSyncUsernameFormats.GetItem<Scaffolds.EnumValueModel>(i);
					if (item != null && IsCurrentFormat(item))
					{
						return item;
					}
				}

				return null;
			}
			set
			{
				WillChangeValue("syncUsernameFormat");
				if (value == null || !Enum.IsDefined(typeof(UserSyncUsernameFormat), value.Value))
				{
					UsernameFormat = UserSyncUsernameFormat.WithoutDomainMachineFQDN;
				}
				else
				{
					UsernameFormat = (UserSyncUsernameFormat)value.Value;
				}

				DidChangeValue("syncUsernameFormat");
			}
		}

		[Export("syncUsernameSources")]
		Scaffolds.EnumValueModel SyncUsernameSourcesValue
		{
			get
			{
				// Same scan as for formats, matched against UsernameSource.
				for (nuint i = 0; i < AvailableSyncUsernameSources.Count; i++)
				{
					var item = AvailableSyncUsernameSources.GetItem<Scaffolds.EnumValueModel>(i);
					if (item != null && IsCurrentSource(item))
					{
						return item;
					}
				}

				return null;
			}
			set
			{
				WillChangeValue("syncUsernameSources");
				// A null or undefined value selects Automatic instead of throwing.
				if (value == null || !Enum.IsDefined(typeof(UserSyncUsernameSource), value.Value))
				{
					UsernameSource = UserSyncUsernameSource.Automatic;
				}
				else
				{
					UsernameSource = (UserSyncUsernameSource)value.Value;
				}

				// For example, picking AD sets this to true and enables the format pop-up. Any
				// other source, including the Automatic fallback, disables it. This raises its own
				// change notification inside the source's notification pair.
				CanChangeFormat = UsernameSource == UserSyncUsernameSource.AD; 

				DidChangeValue("syncUsernameSources");
			}
		}

		public override void LoadView()
		{
			base.LoadView();
			var grid = new UIGrid(this.Class.Name);
			UIBox box = grid.CreateBox(false);

			var popUp = new UIPopUpButtonCell(300);
			// Content provides the option objects, contentValues shows each option's text, and
			// selectedObject routes the choice through the KVO property above.
			popUp.NativeButton.Bind("content", this, "self.availableSyncUsernameSources", null);
			popUp.NativeButton.Bind("contentValues", this, "self.availableSyncUsernameSources.text", null);
			popUp.NativeButton.Bind("selectedObject", this, "self.syncUsernameSources", null);
			box.CreateStandardRow(new UILabelCell(UIResources.lblUsernameSource, true), popUp);

			var popUp2 = new UIPopUpButtonCell(300);
			popUp2.NativeButton.Bind("content", this, "self.availableSyncUsernameFormats", null);
			popUp2.NativeButton.Bind("contentValues", this, "self.availableSyncUsernameFormats.text", null);
			popUp2.NativeButton.Bind("selectedObject", this, "self.syncUsernameFormat", null);
			popUp2.NativeButton.Bind("enabled", this, "self.canChangeFormat", null);
			box.CreateStandardRow(new UILabelCell(UIResources.lblUsernameFormat, true), popUp2);

			// Header with icon
			var headerView = new HeaderView();
			headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			headerView.Title = UIResources.gbUserSynchronization;
			headerView.Image = ImageResources.RibbonRefreshFromADLarge;
			headerView.EmbedUnder(this.View);
			// End of header with icon

			var parentSize = grid.GetMinimumSize(false, false);
			// Adds 75 to the grid's minimum height; the grid is embedded beneath the header view.
			parentSize.Height += 75;
			View.PreferredSize = parentSize;

			grid.EmbedUnder(View, headerView);
		}

		/// <summary>
		/// Matches by integer value, because the options carry the enum as an int.
		/// </summary>
		private bool IsCurrentFormat(Scaffolds.EnumValueModel val) => val.Value == (int)UsernameFormat;

		private bool IsCurrentSource(Scaffolds.EnumValueModel val) => val.Value == (int)UsernameSource;
	}
}
