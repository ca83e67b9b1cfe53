/*
 * Shows a searchable list of Active Directory objects and reports the distinguished name of the
 * chosen row. LoadView runs a first directory search with the type filter alone and fills a
 * sortable two-column list. Each change to the name field restarts a 250 ms one-shot timer. When
 * the timer fires, Search runs on the main thread, adds a substring match on cn and replaces the
 * list content. A double-click closes the dialog with OK, and GetMemberDN then reads the selected
 * row.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using System.Timers;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public class ActiveDirectoryMemberSearchViewController : Client.BaseViewController
    {
		readonly LDAPConnection ldapConnection;
		UISearchFieldCell nameInput;
		UIMultiColumnListCell usersList;
		readonly bool onlyGroups;
		/// <summary>
		/// Debounce timer shared by SearchTypedKey, which restarts it, and Release, which disposes
		/// it; its Elapsed event is raised on a thread-pool thread, not the UI thread.
		/// </summary>
		readonly Timer searchTimer = new Timer( 250 );

		public ActiveDirectoryMemberSearchViewController(LDAPConnection ldapConnection, bool onlyGroups)
        {
			this.ldapConnection = ldapConnection;
			this.onlyGroups = onlyGroups;
		}

		/// <summary>
		/// Reads the distinguishedName entry that LoadView and Search store in every row
		/// dictionary; the list has no column for that key. Returns an empty string rather than
		/// null when no row is selected.
		/// </summary>
		public string GetMemberDN()
		{
			var selectedItem = usersList.GetSelectedItem();

			if (selectedItem == null)
			{
				return string.Empty;
			}

			return selectedItem.RowData["distinguishedName"].ToString();
		}

		/// <summary>
		/// Builds the header, name field and result list, then fills the list once with every
		/// object the type filter matches, with no name criterion. The wait indicator spans the
		/// synchronous directory search.
		/// </summary>
		public override void LoadView()
		{
			UIManager.ShowWaitProgress(MsgResources.Loading);

			View = new BaseView();

			var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false };
			headerView.Title = UIResources.gbSelectActiveDirectoryObject;
			headerView.Image = ImageResources.GetSvgLargeImage(SvgNames.AddOn);
			headerView.EmbedUnder(View);

			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			UIBox mainBox = grid.CreateBox();

			nameInput = new UISearchFieldCell(UIResources.lblName);
			// Keystrokes only restart the timer, so typing "adm" quickly sends a single search 250
			// ms after the last key rather than three.
			EventSubscriptionHandler.RegisterEventHandler((sender, args) => { SearchTypedKey(sender, args); },
				handler => { nameInput.NativeSearchField.Changed += handler; },
				handler => { nameInput.NativeSearchField.Changed -= handler; });
			mainBox.CreateStandardRow(nameInput);

			List<EmbeddedActiveDirectoryConsoleViewController.ADObject> items = new List<EmbeddedActiveDirectoryConsoleViewController.ADObject>();

			LDAPFilter filter = GetObjectFilter();

			LDAPSearchResults results = ldapConnection.Search(ldapConnection.DefaultNamingContext, LDAPScope.LDAP_SCOPE_SUBTREE
				, filter, null, 100, EmbeddedActiveDirectoryConsoleViewController.DefaultAttributes);

			foreach (LDAPEntry entry in results.Entries)
			{
				items.Add(new EmbeddedActiveDirectoryConsoleViewController.ADObject(entry));
			}

			// Column keys must match the dictionary keys built below and in Search: an image
			// column 30 wide and a name column 520 wide in a 580-wide list.
			usersList = new UIMultiColumnListCell(580, 300, ("image", "", 30), ("commonName", UIResources.lblName, 520));
			var uilist = new List<Dictionary<string, NSObject>>();
			foreach (var item in items)
			{
				var dictionary = new Dictionary<string, NSObject>();
				dictionary.Add("image", item.Image);
				dictionary.Add("commonName", new NSString(item.CommonName));
				dictionary.Add("distinguishedName", new NSString(item.DistinguishedName));
				uilist.Add(dictionary);
			}
			usersList.SetContent(uilist.ToArray());
			// The sort descriptor is set only here. Search replaces the content without setting it
			// again.
			usersList.SetSortDescriptor(new NSSortDescriptor("rowData.commonName", true), true);
			mainBox.CreateRow(usersList.GetMinimumRowHeight(), usersList);

			// The minimum grid size gets 75 extra points of height and a width floor of 600, so a
			// grid 450 wide is laid out at 600.
			var preferredSize = grid.GetMinimumSize();
			preferredSize.Height += 75;
			if (preferredSize.Width < 600)
			{
				preferredSize.Width = 600;
			}
			View.PreferredSize = preferredSize;
			grid.EmbedUnder(View, headerView, null);

			// One-shot timer: without this it would repeat every 250 ms and search again and again
			// after typing stops.
			searchTimer.AutoReset = false;
			searchTimer.Elapsed += SearchTimer_Elapsed;

			// A double-click on the table closes the dialog with OK, so double-clicking a row acts
			// as confirming it.
			EventSubscriptionHandler.RegisterEventHandler((sender, args) => { DoubleClicked(sender, args); },
				handler => { usersList.NativeTable.DoubleClick += handler; },
				handler => { usersList.NativeTable.DoubleClick -= handler; });

			UIManager.HideWaitProgress();
		}

		/// <summary>
		/// With onlyGroups set, returns the single objectClass=group equality test. Otherwise
		/// returns an OR of the user, group and computer equality tests, so a match on any of the
		/// three classes qualifies.
		/// </summary>
		LDAPFilter GetObjectFilter()
		{
			LDAPFilter filterOnGroup = new LDAPFilter
			{
				FilterType = LDAPFilterType.LDAP_FILTER_TYPE_EQUALITY,
				AttributeName = "objectClass",
				AttributeValue = "group"
			};

			if (onlyGroups)
			{
				return filterOnGroup;
			}

			LDAPFilter filterOnUser = new LDAPFilter
			{
				FilterType = LDAPFilterType.LDAP_FILTER_TYPE_EQUALITY,
				AttributeName = "objectClass",
				AttributeValue = "user"
			};

			LDAPFilter filterOnComputer = new LDAPFilter
			{
				FilterType = LDAPFilterType.LDAP_FILTER_TYPE_EQUALITY,
				AttributeName = "objectClass",
				AttributeValue = "computer"
			}; 

			LDAPFilter objectFilter = new LDAPFilter
			{
				FilterType = LDAPFilterType.LDAP_FILTER_TYPE_OR,
				FilterComponents = new LDAPFilter[] { filterOnUser, filterOnGroup, filterOnComputer }
			};

			return objectFilter;
		}

		/// <summary>
		/// Tears down the timer only when the base release succeeds, so a refused release leaves
		/// debounced searching working.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// Unhooking Elapsed before stopping and disposing stops the timer from calling back
			// into Search on this controller.
			searchTimer.Elapsed -= SearchTimer_Elapsed;
			searchTimer.Stop();
			searchTimer.Dispose();

			return true;
		}

		void DoubleClicked(object sender, EventArgs args)
		{
			DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		/// <summary>
		/// Must run on the main thread because it reads the search field and replaces the list.
		/// SearchTimer_Elapsed marshals it there.
		/// </summary>
		void Search()
		{
			UIManager.ShowWaitProgress(MsgResources.Loading);

			List<EmbeddedActiveDirectoryConsoleViewController.ADObject> items = new List<EmbeddedActiveDirectoryConsoleViewController.ADObject>();

			LDAPFilter filter = GetObjectFilter();
			LDAPFilter criteriaFilter;

			// With text present, the type filter is ANDed with a substring test on cn. Typing
			// "adm" keeps only objects of the allowed classes whose cn matches "adm". An empty
			// field falls back to the type filter alone.
			if (!string.IsNullOrEmpty(nameInput.NativeSearchField.StringValue))
			{
				LDAPFilter nameFilter = new LDAPFilter
				{
					FilterType = LDAPFilterType.LDAP_FILTER_TYPE_SUBSTRING,
					AttributeName = "cn",
					AttributeValue = nameInput.NativeSearchField.StringValue
				};

				criteriaFilter = new LDAPFilter
				{
					FilterType = LDAPFilterType.LDAP_FILTER_TYPE_AND,
					FilterComponents = new LDAPFilter[] { filter, nameFilter }
				};
			}
			else
			{
				criteriaFilter = filter;
			}

			LDAPSearchResults results = ldapConnection.Search(ldapConnection.DefaultNamingContext, LDAPScope.LDAP_SCOPE_SUBTREE
				, criteriaFilter, null, 100, EmbeddedActiveDirectoryConsoleViewController.DefaultAttributes);

			foreach (LDAPEntry entry in results.Entries)
			{
				items.Add(new EmbeddedActiveDirectoryConsoleViewController.ADObject(entry));
			}

			var uilist = new List<Dictionary<string, NSObject>>();
			foreach (var item in items)
			{
				var dictionary = new Dictionary<string, NSObject>();
				dictionary.Add("image", item.Image);
				dictionary.Add("commonName", new NSString(item.CommonName));
				dictionary.Add("distinguishedName", new NSString(item.DistinguishedName));
				uilist.Add(dictionary);
			}
			usersList.SetContent(uilist.ToArray());

			UIManager.HideWaitProgress();
		}

		void SearchTimer_Elapsed( object sender, ElapsedEventArgs e )
		{
			// Make sure we're on the main thread, as the timer runs in its own thread
			ThreadManager.Invoke( () =>
			{
				this.Search();
			} );
		}

		/// <summary>
		/// Stopping before starting resets the 250 ms countdown on every change.
		/// </summary>
		void SearchTypedKey(object sender, EventArgs args)
		{
			searchTimer.Stop(); // In case we are searching (typing too fast and refresh delay timer is enabled)
			searchTimer.Start();
		}
	}
}
