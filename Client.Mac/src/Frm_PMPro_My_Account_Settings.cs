/*
 * Edits the user's list of PMPro token accounts in a dialog backed by an NSArrayController.
 * AwakeFromNib loads the stored tokens, sorted by user name, clears the selection, then observes
 * selectedObjects so that ObserveValue keeps HasSelection current, and maps a double-click to
 * Edit. The New, Edit and Delete actions change only the array controller, through the UI
 * service's editor and confirmation prompts. OnBeforeOKClick writes the arranged list back to the
 * user settings and saves them, and Release removes the observer that AwakeFromNib added.
 */
using System;
using System.Linq;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the controller to the Objective-C runtime under this name so the nib can
    /// create it.
    /// </summary>
    [Register("PMProMyAccountSettingsViewController")]
    public class PMProMyAccountSettingsViewController : Client.BaseViewController
    {
        private bool _HasSelection;

        public PMProMyAccountSettingsViewController(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PMProMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the PMProMyAccountSettingsView nib in the main bundle.
        /// </summary>
        public PMProMyAccountSettingsViewController() : base("PMProMyAccountSettingsView", NSBundle.MainBundle)
        {
        }

        #region Forms Variables

        [Outlet]
        AppKit.NSArrayController acAccounts { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSTableView tcAccounts { get; set; }

        #endregion

        #region Constructor

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            this.headerView.Title = UIResources.FrmPMProMyAccountSettings_WizardTitle;
            this.headerView.NSImage = ImageResources.CredentialPMProLarge.ToNSImage();
            
            // Tokens are loaded before the observer is added, so these additions and the selection
            // reset do not reach ObserveValue and HasSelection stays false.
            this.LoadPMProTokens(Kernel.DataSourceService.UserSettings.PMProTokenArray);

            // The key path and zero context must match the RemoveObserver call in Release.
            this.acAccounts.AddObserver(this, new NSString("selectedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Passes a null sender to the Edit handler, which returns when no row is selected.
            this.tcAccounts.DoubleClick += (sender, e) => { this.OnEditClick(null); };
        }

        private void CleanFormsControls()
        {
            if (this.acAccounts != null)
            {
                this.acAccounts.Dispose();
                this.acAccounts = null;
            }

            if (this.tcAccounts != null)
            {
                this.tcAccounts.Dispose();
                this.tcAccounts = null;
            }

            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Removes the row only from the array controller after confirmation; the removal reaches
        /// the settings only when OK is clicked.
        /// </summary>
        [Action("butDeleteClick:")]
        void OnDeleteClick(NSObject sender)
        {
            var selectedAccount = this.SelectedPMProAccount;
            if (selectedAccount == null)
                return;

            if (Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteThisXTokenEntry,
                selectedAccount.UserName), false, System.Windows.Forms.MessageBoxIcon.Exclamation))
            {
                this.acAccounts.Remove(selectedAccount);
            }
        }

        /// <summary>
        /// Copies the edited fields onto the existing model so the row updates in place, then
        /// reselects it by token; a null editor result leaves the row unchanged.
        /// </summary>
        [Action("butEditClick:")]
        void OnEditClick(NSObject sender)
        {
            var selectedAccount = this.SelectedPMProAccount;
            if (selectedAccount == null)
                return;

            var accounnt = this.OpenPMProAccountEditor(selectedAccount, false);
            
            if (accounnt != null)
            {
                selectedAccount.UserName = accounnt.UserName;
                selectedAccount.Workstation = accounnt.Workstation;
                selectedAccount.Token = accounnt.Token;
                this.SelectPMProTokenInPMProAccountTable(accounnt.Token);
            }
        }

        /// <summary>
        /// Opens the editor on an empty token with newUser true, wraps the result in a new model
        /// and selects it.
        /// </summary>
        [Action("butNewClick:")]
        void OnNewClick(NSObject sender)
        {
            var accounnt = this.OpenPMProAccountEditor(new PMProTokenModel(new PMProToken()), true);
            
            if (accounnt != null)
            {
                this.acAccounts.AddObject(new PMProTokenModel(accounnt));

                this.SelectPMProTokenInPMProAccountTable(accounnt.Token);
            }
        }

        #endregion

        #region Properties

        public PMProMyAccountSettingsView View
        {
            get { return (PMProMyAccountSettingsView)base.View; }
        }

        /// <summary>
        /// Private, yet exported, so bindings can read it through key-value coding and get notified
        /// on change.
        /// </summary>
        [Export("hasSelection")]
        private bool HasSelection
        {
            get { return _HasSelection; }
            set
            {
                this.WillChangeValue("hasSelection");
                _HasSelection = value;
                this.DidChangeValue("hasSelection");
            }
        }

        /// <summary>
        /// Returns the first selected object, or null when nothing is selected or it is not a
        /// PMProTokenModel.
        /// </summary>
        PMProTokenModel SelectedPMProAccount
        {
            get
            {
                if (this.acAccounts.SelectedObjects.Length < 1)
                    return null;

                return this.acAccounts.SelectedObjects[0] as PMProTokenModel;
            }
        }

        /// <summary>
        /// Follows the controller's arranged order, which is also the order in which
        /// OnBeforeOKClick saves.
        /// </summary>
        PMProTokenModel[] PMProAccounts
        {
            get
            {
                return this.acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray();
            }
        }

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        NSSortDescriptor[] _SortDescriptors = {};

        [Export("sortDescriptors")]
        NSSortDescriptor[] SortDescriptors
        {
            get { return _SortDescriptors; }
            set
            {
                this.WillChangeValue("sortDescriptors");
                _SortDescriptors = value;
                this.DidChangeValue("sortDescriptors");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sorts the passed array in place by ordinal UserName comparison, so "Bob" comes before
        /// "alice"; items are appended, so a second call adds them again.
        /// </summary>
        public void LoadPMProTokens(PMProToken[] pmproTokens)
        {
            Array.Sort(pmproTokens, (c1, c2) => string.CompareOrdinal(c1.UserName, c2.UserName));
            foreach (var pmproToken in pmproTokens)
            {
                var newItem = new PMProTokenModel(pmproToken);
                this.acAccounts.AddObject(newItem);
            }

            // An empty index set clears the selection.
            this.acAccounts.SelectionIndexes = new NSIndexSet();
        }


        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            // Only selectedObjects from acAccounts is handled here; every other notification goes
            // to the base.
            switch ((string)keyPath)
            {
                case "selectedObjects":
                    {
                        if (control == this.acAccounts)
                        {
                            HasSelection = this.SelectedPMProAccount != null;
                            return;
                        }
                    }
                    break;
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Replaces the stored array with the full arranged list, so deletions and edits
            // persist only through OK.
            Kernel.DataSourceService.UserSettings.PMProTokenArray =
                              this.PMProAccounts.Select(p => p.PmProToken).ToArray();
            Kernel.DataSourceService.SaveUserSettings();

            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Runs only when the base release succeeds; an earlier false return leaves the
            // observer registered.
            this.acAccounts.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            return true;
        }

        #endregion

        #region Private Methods

        private PMProToken OpenPMProAccountEditor(PMProTokenModel pmproAccount, bool newUser)
        {
            // Passes every current token along with the one being edited; a null result means the
            // editor produced no account.
            var pmproToken = Kernel.UIService.ShowPMProAccountEditor(this.PMProAccounts.Select(p => p.PmProToken).ToArray(), pmproAccount.PmProToken, newUser, false);

            if (pmproToken == null)
                return null;

            return pmproToken;
        }

        /// <summary>
        /// Selects the first row whose stored token equals the upper-cased argument; "ab12" matches
        /// "AB12" but not a stored "ab12", and with no match the selection is unchanged.
        /// </summary>
        private void SelectPMProTokenInPMProAccountTable(string pmProToken)
        {
            if (string.IsNullOrEmpty(pmProToken))
                return;

            var accounts = this.acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray();

            for (int i = 0; i < accounts.Length; i++)
            {
                if (accounts[i] == null)
                    continue;

                if (accounts[i].PmProToken.Token == pmProToken.ToUpper())
                {
                    // The index comes from the arranged objects, matching the controller's
                    // selection indexes.
                    this.acAccounts.SelectionIndexes = new NSIndexSet(i);
                    break;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Root view class registered for the nib; the controller's View property casts to it.
    /// </summary>
    [Register("PMProMyAccountSettingsView")]
    public class PMProMyAccountSettingsView : Client.BaseView
    {
        public PMProMyAccountSettingsView(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PMProMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void CleanFormsControls()
        {
        }
    }
}
