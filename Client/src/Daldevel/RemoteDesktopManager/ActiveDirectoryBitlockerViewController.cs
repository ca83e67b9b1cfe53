/*
 * Lists LDAP objects whose objectClass is msFVE-RecoveryInformation under the connection's default
 * naming context. Each row shows computer, creation date and password ID. LoadView runs an
 * unfiltered query to fill the list and hides Cancel so the dialog only closes. Each change in the
 * search field restarts a 250 ms one-shot timer. When it fires, Search runs through
 * ThreadManager.Invoke and replaces the list with results whose cn matches "{" plus the typed
 * text. Release detaches, stops and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class ActiveDirectoryBitlockerViewController : Client.BaseViewController
    {
        /// <summary>
        /// 250 ms delay between the last change in the search field and the search. AutoReset is
        /// turned off in LoadView, so the timer fires once per Start.
        /// </summary>
        private readonly System.Timers.Timer searchTimer = new System.Timers.Timer(250);
        
        private UIMultiColumnListCell bitlockerList;
        private readonly LDAPConnection ldapConnection;
        private UISearchFieldCell passwordIDSearch;

        public ActiveDirectoryBitlockerViewController(LDAPConnection ldapConnection)
        {
            this.ldapConnection = ldapConnection;
        }

        public override void LoadView()
        {
            this.View = new Client.BaseView();

            var headerView = new Client.HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbActiveDirectoryBitLockerFind;
            headerView.Image = ImageResources.GetSvgLargeImage(SvgNames.PrivateKey, ImagePaletteType.Gray);
            headerView.EmbedUnder(this.View);

            var grid = new UIGrid.UIGrid(this.Class.Name);
            var box = grid.CreateBox(null);

            passwordIDSearch = new UISearchFieldCell(UIResources.gbBitLockerPasswordID);
            EventSubscriptionHandler.RegisterEventHandler(SearchTypedKey, (handler) => passwordIDSearch.NativeSearchField.Changed += handler, (handler) => passwordIDSearch.NativeSearchField.Changed -= handler);
            
            box.CreateStandardRow(
                passwordIDSearch);

            // Keys must match the dictionary keys filled for each entry below.
            var columns = new (string Key, string Description, float Width)[]
            {
                ("computer", UIResources.lblComputer, 0),
                ("creationDate", UIResources.lblCreationDate, 0),
                ("passwordID", UIResources.lblPasswordID, 0)
            };

            this.bitlockerList = new UIMultiColumnListCell(580, 220, columns);

            // The first query filters on object class alone, so every matching object under the
            // default naming context is listed.
            var classFilter = new LDAPFilter()
            {
                FilterType = LDAPFilterType.EQUALITY_MATCH,
                AttributeName = "objectClass",
                AttributeValue = "msFVE-RecoveryInformation"
            };

            var searchResults = this.ldapConnection.Search(this.ldapConnection.DefaultNamingContext, LDAPScope.SCOPE_SUBTREE, classFilter, null, 100, new[] { "msFVE-RecoveryGUID", "cn", "distinguishedName", "objectClass", "msFVE-RecoveryPassword", "WhenCreated" });
            var searchResult = new List<Dictionary<string, NSObject>>();

            foreach (LDAPEntry entry in searchResults.Entries)
            {
                var dict = new Dictionary<string, NSObject>();
                // Each row uses the first value of each attribute. The creation date is formatted
                // in the current culture, and the password ID is a GUID built from the recovery
                // GUID bytes, uppercased.
                dict.Add("creationDate", new NSString(entry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture)));
                dict.Add("passwordID", new NSString(new Guid(entry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper()));

                // Trace: "CN={X},CN=PC01,OU=Computers,DC=corp" becomes "{X}.PC01.Computers.corp";
                // splitting on '.' gives "PC01" at index 1.
                var temp = ConvertToCanonicalName(entry.DistinguishedName);
                var temp2 = temp.Split('.');
                var name = temp2[1];
                dict.Add("computer", new NSString(name));

                searchResult.Add(dict);
            }
            
            bitlockerList.SetContent(searchResult.ToArray());
            box.CreateRow(bitlockerList.GetMinimumRowHeight(), bitlockerList);

            var boxSize = grid.GetMinimumSize();
            // Adds 75 points of height to the grid minimum and enforces a 600-point minimum width.
            boxSize.Height += 75;

            if (boxSize.Width < 600)
            {
                boxSize.Width = 600;
            }

            this.View.PreferredSize = boxSize;

            grid.EmbedUnder(this.View, headerView);
            
            this.searchTimer.AutoReset = false;            
            this.searchTimer.Elapsed += SearchTimer_Elapsed;

            // Cancel is hidden and OK is relabelled Close.
            this.DialogHost.CancelButton.Hidden = true;
            this.DialogHost.OKButton.Title = UIResources.lblClose;
        }

        /// <summary>
        /// Timer cleanup runs only when the base release succeeds; otherwise the method returns
        /// false with the timer untouched.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            this.searchTimer.Elapsed -= SearchTimer_Elapsed;
            this.searchTimer.Stop();
            this.searchTimer.Dispose();
            return true;
        }

        /// <summary>
        /// Keeps the text after the first '=' of each comma-separated component; a component
        /// without '=' stays whole because IndexOf returns -1 and Substring(0) copies it. The parts
        /// are joined with dots.
        /// </summary>
        private string ConvertToCanonicalName(string dn)
        {
            var parts = dn.Split(',');
            for (int j = 0; j < parts.Length; j++)
            {
                parts[j] = parts[j].Substring(parts[j].IndexOf('=') + 1);
            }

            return string.Join(".", parts);
        }

        private void Search()
        {
            var classFilter = new LDAPFilter()
            {
                FilterType = LDAPFilterType.EQUALITY_MATCH,
                AttributeName = "objectClass",
                AttributeValue = "msFVE-RecoveryInformation"
            };

            // For example, typing 1A2B gives a cn substring value of "{1A2B". An empty field gives
            // just "{".
            var guidFilter = new LDAPFilter
            {
                FilterType = LDAPFilterType.SUBSTRINGS,
                AttributeName = "cn",
                AttributeValue = "{" + passwordIDSearch.NativeSearchField.StringValue
            };

            // Both conditions must hold, so the text filter only narrows the object-class match.
            var filter = new LDAPFilter()
            {
                FilterType = LDAPFilterType.AND,
                FilterComponents = new LDAPFilter[]
                {
                    guidFilter,
                    classFilter
                }
            };

            var searchResults = this.ldapConnection.Search(this.ldapConnection.DefaultNamingContext, LDAPScope.SCOPE_SUBTREE, filter, null, 100, new[] { "msFVE-RecoveryGUID", "cn", "distinguishedName", "objectClass", "msFVE-RecoveryPassword", "WhenCreated" });
            var searchResult = new List<Dictionary<string, NSObject>>();

            foreach (LDAPEntry entry in searchResults.Entries)
            {
                var dict = new Dictionary<string, NSObject>();
                dict.Add("creationDate", new NSString(entry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture)));
                dict.Add("passwordID", new NSString(new Guid(entry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper()));

                var temp = ConvertToCanonicalName(entry.DistinguishedName);
                var temp2 = temp.Split('.');
                var name = temp2[1];
                dict.Add("computer", new NSString(name));

                searchResult.Add(dict);
            }

            // Replaces the list content with the new results.
            bitlockerList.SetContent(searchResult.ToArray());
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the search and list
        /// update go through ThreadManager.Invoke rather than running on that thread.
        /// </summary>
        private void SearchTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                Search();
            });
        }

        /// <summary>
        /// Stop then Start restarts the countdown, so one search runs 250 ms after the last change.
        /// For example, four keystrokes 100 ms apart trigger a single search.
        /// </summary>
        void SearchTypedKey(object sender, EventArgs args)
        {
            this.searchTimer.Stop();
            this.searchTimer.Start();
        }
    }
}
