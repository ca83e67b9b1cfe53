/*
 * Lets the user pick one secret from an Azure Key Vault, which is listed by name in a table that
 * can be filtered. The constructor builds a SecretClient; when the nib loads, InitSearch fetches
 * the first page, and InitPageList copies the stored pages into the array controller and a
 * parallel SecretProperties list, keeping only names that contain the search text. The "Next
 * hundred" button follows continuation tokens to add more pages. The entire-vault mode instead
 * loads every page into a second cache. Every vault request is started with Task.Run and then
 * waited on with Result, so the calling thread blocks until it completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Azure;
using Azure.Security.KeyVault.Secrets;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectAzureKeyVaultEntryViewController")]
    public class SelectAzureKeyVaultEntryViewController : BaseViewController, INSSearchFieldDelegate
    {
        /// <summary>
        /// Items per page, used to turn a requested entry count into a number of page requests.
        /// </summary>
        private const int PageSize = 25;

        #region Variables declaration

        private readonly string _url;
        private readonly SecretClient _client;
        private NSArrayController _acAzureKeys;
        private HeaderView _hvHeader;
        private NSMenuItem _miSearchInEntireVault;
        private NSTableView _tvSecrets;
        private NSSearchField _txSearchField;
        private readonly NSButton _butNextHundred = new NSButton();
        private Page<SecretProperties> _currentPage;
        private bool _nextHundredEnabled;
        private bool _searchInEntireVault;
        private string _searchValue;

        /// <summary>
        /// Pages loaded step by step in the normal mode: the first page, then whatever the "Next
        /// hundred" button appends.
        /// </summary>
        private readonly List<Page<SecretProperties>> secretItemListPages = new List<Page<SecretProperties>>();
        /// <summary>
        /// Every page of the vault, filled by FetchAllPages and used only while SearchInEntireVault
        /// is set.
        /// </summary>
        private readonly List<Page<SecretProperties>> secretItemListAllPages = new List<Page<SecretProperties>>();

        /// <summary>
        /// Holds the SecretProperties of exactly the rows now shown, in the same order, so
        /// SelectedItem can map a table row back to them.
        /// </summary>
        private readonly List<SecretProperties> _secretItemList = new List<SecretProperties>();

        #endregion

        #region Constructors

        public SelectAzureKeyVaultEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectAzureKeyVaultEntryViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectAzureKeyVaultEntryViewController(string url, string tenantID, string clientID, string clientSecret) : base(
            UIHelper.CreateRdmXibName(typeof(SelectAzureKeyVaultEntryViewController)), NSBundle.MainBundle)
        {
            _url = url;
            // The URL is also kept on its own, because each first-page request needs it next to
            // the client.
            _client = AzureKeyVaultManager.InitializeClient(url, tenantID, clientID, clientSecret);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the "Next hundred" button to the hosting dialog so it can be shown beside the
        /// dialog's own buttons.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] {_butNextHundred};

        public SecretClient Client => _client;


        public SecretProperties SelectedItem {
            get
            {
                // Null when the array controller is not connected yet or nothing is selected.
                if (acAzureKeys?.SelectedObjects == null || acAzureKeys.SelectedObjects.Length < 1)
                    return null;

                var secret = acAzureKeys.SelectedObjects[0] as SecretEntry;
                if (secret == null)
                    return null;

                // Maps the bound entry back to the full SecretProperties by Id. Only the first match is
                // returned.
                return _secretItemList.FirstOrDefault(x => x.Id.ToString() == secret.Id);
            }
        }

        public new SelectAzureKeyVaultEntryView View => (SelectAzureKeyVaultEntryView) base.View;

        #endregion

        #region Bindings

        /// <summary>
        /// The button's "enabled" binding reads this key. The setter sends the KVO change notices
        /// so the button updates.
        /// </summary>
        [Export("nextHundredEnabled")]
        bool NextHundredEnabled {
            get => _nextHundredEnabled;
            set
            {
                WillChangeValue("nextHundredEnabled");
                _nextHundredEnabled = value;
                DidChangeValue("nextHundredEnabled");
            }
        }

        [Export("searchInEntireVault")]
        bool SearchInEntireVault {
            get => _searchInEntireVault;
            set
            {
                WillChangeValue("searchInEntireVault");
                _searchInEntireVault = value;
                DidChangeValue("searchInEntireVault");
            }
        }

        /// <summary>
        /// Filter text for the names. Setting it re-runs the listing through NextHundred() at once,
        /// so every change of the text redraws the table.
        /// </summary>
        [Export("searchValue")]
        string SearchValue {
            get => _searchValue;
            set
            {
                WillChangeValue("searchValue");
                _searchValue = value;
                DidChangeValue("searchValue");
                NextHundred();
            }
        }

        #endregion

        #region AppKit

        /// <summary>
        /// Puts the checkmark on any menu item validated here according to the entire-vault mode,
        /// and always keeps the item enabled.
        /// </summary>
        [Export("validateMenuItem:")]
        public bool ValidateMenuItem(NSMenuItem item)
        {
            item.State = SearchInEntireVault ? NSCellStateValue.On : NSCellStateValue.Off;
            return true;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _butNextHundred.Title = UIResources.butNextHundred;
            _butNextHundred.BezelStyle = NSBezelStyle.Rounded;
            _butNextHundred.Bordered = true;
            _butNextHundred.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butNextHundred.SetButtonType(NSButtonType.MomentaryPushIn);
            _butNextHundred.Activated += butNextHundred_Click;
            // Binds the button's enabled state to the exported nextHundredEnabled key, so setting
            // NextHundredEnabled turns the button on or off.
            _butNextHundred.Bind("enabled", this, "nextHundredEnabled", null);
            NextHundredEnabled = false;
            SearchInEntireVault = false;
            _tvSecrets.DoubleClick += tvSecrets_DoubleClick;
            this.txSearchField.Delegate = this;
            // Runs last, after the handlers and the delegate are attached, and blocks while the
            // first page is fetched.
            InitSearch();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            // OK is refused unless a row maps to a secret, so closing with OK always gives a
            // non-null SelectedItem.
            if (this.SelectedItem == null)
                return false;

            return true;
        }

        public override bool Release()
        {
            if (!base.Release()) return false;

            // Handlers are detached only after the base class agrees to release. If it refuses,
            // they stay attached.
            _butNextHundred.Activated -= butNextHundred_Click;
            _tvSecrets.DoubleClick -= tvSecrets_DoubleClick;

            return true;
        }

        void InitPageList(List<Page<SecretProperties>> list)
        {
            // Both collections are cleared together so row positions and list positions keep
            // matching.
            acAzureKeys.Clear();
            _secretItemList.Clear();

            if (list != null)
            {
                foreach (var page in list)
                {
                    foreach (var item in page.Values)
                    {
                        // Matching ignores case and looks for the text anywhere in the name: "db"
                        // keeps "ProdDB". An empty or null search keeps every item.
                        if (!string.IsNullOrEmpty(SearchValue) && !item.Name.ToLower().Contains(SearchValue.ToLower()))
                            continue;

                        // The table shows a lightweight NSObject. The matching SecretProperties is kept
                        // at the same position in the list for SelectedItem to find by Id.
                        acAzureKeys.AddObject(new SecretEntry(item.Id.ToString(), item.Name));
                        _secretItemList.Add(item);
                    }
                }
                // Selects the first row without extending the selection, so OK can be used right
                // away on a non-empty list.
                this.tvSecrets.SelectRow((nint)0, false);
            }
        }

        void butNextHundred_Click(object sender, EventArgs e)
        {
            // 100 entries at 25 per page gives Math.Ceiling(4) = 4 page requests from the last
            // loaded page. The new pages are then shown with the current filter.
            NextHundred(_currentPage, 100m);
            InitPageList(secretItemListPages);
        }

        void FetchAllPages()
        {
            // Starts from the first page every time, so the cache is rebuilt completely, not
            // extended.
            var firstPageTask = Task.Run(async () => await AzureKeyVaultManager.RetrieveFirstPageSecrets(_url, _client));

            var firstPageResult = firstPageTask.Result;
            var firstPageErrorMessage = firstPageResult.Item2;
            if (!String.IsNullOrEmpty(firstPageErrorMessage))
            {
                LogManager.LogError(firstPageErrorMessage);
                UIManager.ShowErrorMessage(firstPageErrorMessage);
                return;
            }

            var page = firstPageResult.Item1;

            // The cache is emptied only after the first page arrives. If that request fails, the
            // previous cache is left as it was.
            secretItemListAllPages.Clear();

            secretItemListAllPages.Add(page);

            if (!string.IsNullOrEmpty(page.ContinuationToken))
            {
                // Follows continuation tokens until a page comes back without one. If a request
                // fails, the pages fetched so far stay in the cache.
                do
                {
                    var task = Task.Run(async () => await AzureKeyVaultManager.RetrieveNextPageSecrets(page.ContinuationToken, _client));
                    var result = task.Result;
                    var errorMessage = result.Item2;
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        UIManager.ShowErrorMessage(errorMessage);
                        return;
                    }
                    page = result.Item1;
                    secretItemListAllPages.Add(page);
                } while (!string.IsNullOrEmpty(page.ContinuationToken));
            }
        }

        /// <summary>
        ///     Fetches up to totalCount entries on the vault. Number will be rounded up to nearest 25
        /// </summary>
        /// <param name="totalCount">Total number of elements (rounded upward to next 25) to return</param>
        void NextHundred(Page<SecretProperties> currentPage, decimal totalCount) 
        {
            // When there is no continuation token, nothing is fetched and the button state is left as
            // it is.
            if (!string.IsNullOrEmpty(currentPage.ContinuationToken))
            {
                // The count is rounded up: totalCount 110 gives Math.Ceiling(4.4) = 5 requests.
                for (int i = 1; i <= Math.Ceiling(totalCount / PageSize); i++)
                {
                    // The lambda reads the parameter currentPage, which is reassigned below, so
                    // each pass follows the continuation token of the page fetched just before it.
                    var task = Task.Run(async () => await AzureKeyVaultManager.RetrieveNextPageSecrets(currentPage.ContinuationToken, _client));
                    var result = task.Result;
                    var errorMessage = result.Item2;
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        UIManager.ShowErrorMessage(errorMessage);
                        return;
                    }
                    currentPage = result.Item1;
                    _currentPage = currentPage;
                    secretItemListPages.Add(currentPage);
                    // The last page of the vault has no continuation token. The button is disabled and the loop
                    // ends early.
                    if (string.IsNullOrEmpty(currentPage.ContinuationToken))
                    {
                        NextHundredEnabled = false;
                        return;
                    }
                }
            }
        }

        void InitSearch()
        {
            // Blocks until the first page comes back or an error message is returned in Item2.
            var firstPageTask = Task.Run(async () => await AzureKeyVaultManager.RetrieveFirstPageSecrets(_url, _client));
            var firstPageResult = firstPageTask.Result;
            var firstPageErrorMessage = firstPageResult.Item2;

            if (!String.IsNullOrEmpty(firstPageErrorMessage))
            {
                LogManager.LogError(firstPageErrorMessage);
                UIManager.ShowErrorMessage(firstPageErrorMessage);
                return;
            }
            // The progressive list is reset to this single page, and _currentPage is reset with
            // it, so the next "Next hundred" continues from the first page.
            secretItemListPages.Clear();
            var page = firstPageResult.Item1;
            secretItemListPages.Add(page);
            _currentPage = page;
            InitPageList(secretItemListPages);
        }

        void Refresh()
        {
            // Refresh always goes back to the server. The normal mode starts again at the first
            // page, and the entire-vault mode reloads every page.
            if (!SearchInEntireVault)
            {
                InitSearch();
                InitPageList(secretItemListPages);
            }
            else
            {
                FetchAllPages();
                InitPageList(secretItemListAllPages);
            }
        }

        void NextHundred()
        {
            if (!SearchInEntireVault)
            {
                InitPageList(secretItemListPages);
                return;
            }

            // The full cache is fetched only once. Later filter changes reuse it, and only Refresh
            // reloads it.
            if (secretItemListAllPages.Count == 0)
            {
                FetchAllPages();
            }
            InitPageList(secretItemListAllPages);
        }

        void tvSecrets_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as OK only when the clicked row maps to a secret.
            if (this.SelectedItem != null)
                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }
        #endregion

        #region IBActions

        [Outlet]
        NSArrayController acAzureKeys {
            get => _acAzureKeys;
            set => _acAzureKeys = value;
        }

        [Outlet]
        HeaderView hvHeader {
            get => _hvHeader;
            set => _hvHeader = value;
        }

        [Outlet]
        NSMenuItem miSearchInEntireVault {
            get => _miSearchInEntireVault;
            set => _miSearchInEntireVault = value;
        }

        [Outlet]
        NSTableView tvSecrets {
            get => _tvSecrets;
            set => _tvSecrets = value;
        }

        [Outlet]
        NSSearchField txSearchField {
            get => _txSearchField;
            set => _txSearchField = value;
        }

        [Action("butRefresh_Click:")]
        void butRefresh_Click(Foundation.NSObject sender)
        {
            Refresh();
        }

        [Action("miSearchInEntireVault_Click:")]
        void miSearchInEntireVault_Click(NSObject sender)
        {
            // Only flips the mode. The table is rebuilt on the next filter change or Refresh.
            SearchInEntireVault = !SearchInEntireVault;
        }

        #endregion

        #region IDisposable

        void DisposeIBActions()
        {
            // Each outlet is disposed and set to null only when it is set, so calling this with
            // missing outlets does not throw.
            if ((NSObject) acAzureKeys != null)
            {
                acAzureKeys.Dispose();
                acAzureKeys = null;
            }

            if ((NSObject) hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if ((NSObject) tvSecrets != null)
            {
                tvSecrets.Dispose();
                tvSecrets = null;
            }

            if ((NSObject) txSearchField != null)
            {
                txSearchField.Dispose();
                txSearchField = null;
            }

            if ((NSObject)miSearchInEntireVault != null)
            {
                miSearchInEntireVault.Dispose();
                miSearchInEntireVault = null;
            }

        }

        #endregion

        /// <summary>
        /// A small KVC-compatible row object for the array controller. The table binds to its
        /// exported "name", and Id is used only from C# to find the SecretProperties.
        /// </summary>
        private class SecretEntry : NSObject
        {
            private string _name;

            public SecretEntry(string id, string name)
            {
                Id = id;
                _name = name;
            }

            public string Id { get; private set; }

            /// <summary>
            /// Exported as the "name" key. The setter sends KVO notices so bound cells refresh.
            /// </summary>
            [Export("name")]
            private string Name {
                get => _name;
                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
        }
    }
}
