/*
 * Shows a modal dialog for one role, built from a general page, a vaults page added only when the
 * data source supports repositories, and a users page added only for custom roles. The dialog
 * registers itself with OptionChangeManager as a dispatcher while it is built, unregisters when
 * destroyed, and signals readiness only after every page exists. Option changes raised by one page
 * are relayed to the other pages. OK saves the pages in stack order and closes only if every save
 * succeeds.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Management.Role;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Management.Role
{
	public partial class RoleInfoWindow : BaseModalDialog, IOptionChangeDispatcher
	{
		private const string GENERAL = "general";
		private const string VAULTS = "vaults";
		private const string USERS = "users";

		[Builder.Object] private readonly Stack stack;
		private readonly BaseConnectionDataSource dataSource;
		private readonly RoleEntity role;
		private readonly RoleGeneralSettingsView roleGeneralSettingsView;
		private readonly RoleVaultsSettingsView roleVaultsSettingsView;
		private readonly RoleUsersSettingsView roleUsersSettingsView;

		public RoleInfoWindow(RoleEntity user, BaseConnectionDataSource dataSource) : this(user, dataSource, BuilderHelper.CreateBuilder())
		{
			// Runs after the private constructor has added all pages, so a dispatched signal can
			// reach every page.
			OptionChangeManager.SignalDispatcherReady(this);
		}

		private RoleInfoWindow(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("RoleInfoWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			OptionChangeManager.RegisterDispatcher(this);
			// Unregistering on Destroyed pairs with the registration above, so the manager drops
			// this dialog once it is gone.
			Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);
			this.role = role;
			this.dataSource = dataSource;
			this.roleGeneralSettingsView = new RoleGeneralSettingsView(role, this.dataSource);
			this.roleVaultsSettingsView = new RoleVaultsSettingsView(this.dataSource.Engine, role);
			this.roleUsersSettingsView = new RoleUsersSettingsView(role, this.dataSource);

			stack.AddTitled(roleGeneralSettingsView, GENERAL, UIResources.lblGeneral);

			if (this.dataSource.Security.IsRepositorySupported)
			{
				stack.AddTitled(roleVaultsSettingsView, VAULTS, UIResources.lblVault);
			}

			// Only custom roles get a users page; other role types show just the general page and,
			// if supported, the vaults page.
			if (role.RoleType == RoleType.Custom)
			{
				stack.AddTitled(roleUsersSettingsView, USERS, UIResources.lblUsers);
			}
		}

		public bool IsReady { get; set; }


		#region Implements IOptionChangeDispatcher

		/// <summary>
		/// Forwards an option change to each stacked page that implements IOptionChangeAware,
		/// skipping the page that raised it so it is not notified of its own change.
		/// </summary>
		public void DispatchSignal(object sender, string optionName, object option)
		{
			foreach (Widget w in stack.Children)
			{
				if (ReferenceEquals(w, sender) || !(w is IOptionChangeAware optionChangeAware)) continue;

				optionChangeAware.OptionChanged(optionName, option);
			}
		}

		#endregion Implements IOptionChangeDispatcher


		/// <summary>
		/// Saves pages in stack order and stops at the first page that is not an ISettingPage or
		/// whose Save returns false; the dialog then stays open, and pages saved before that point
		/// keep their changes.
		/// </summary>
		private void OnOk(object sender, EventArgs args)
		{
			foreach (Widget w in stack.Children)
			{
				if (!(w is ISettingPage settingPage) || !settingPage.Save())
				{
					return;
				}
			}

			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
