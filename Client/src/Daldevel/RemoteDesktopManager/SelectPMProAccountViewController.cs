/*
 * Shows the stored PMPro tokens in a table and lets the user pick one account. AwakeFromNib loads
 * the tokens from user settings into an array controller, wrapping each in a PMProTokenModel, and
 * sorts the view by UserName. The OK button is enabled only while the controller has a selection,
 * and a double-click on a row closes the dialog with OK. Callers read the chosen account through
 * PmProToken after the dialog closes.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectPMProAccountViewController")]
	public class SelectPMProAccountViewController : BaseViewController
	{
        public SelectPMProAccountViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPMProAccountViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectPMProAccountViewController() : base(nameof(SelectPMProAccountViewController), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private NSArrayController acAccounts { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTableView tvAccounts { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (acAccounts != null)
            {
                acAccounts.Dispose();
                acAccounts = null;
            }

            if (tvAccounts != null)
            {
                tvAccounts.Dispose();
                tvAccounts = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        public PMProTokenModel PmProToken
        {
            get
            {
                // With no selection there is no account to return, so callers get null.
                if (acAccounts.SelectedObjects.Length < 1)
                {
                    return null;
                }
                // Only the first selected object counts; anything that is not a PMProTokenModel
                // yields null.
                return acAccounts.SelectedObjects[0] as PMProTokenModel;
            }
        }

        public SelectPMProAccountView View => (SelectPMProAccountView) base.View;

        private PMProTokenModel[] PMProAccounts => acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray();


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            
            hvHeaderView.Image = ImageResources.CredentialPMProLarge;
            hvHeaderView.Title = UIResources.FrmSelectPMProAccount_WizardTitle;

            // Double-clicking a row acts as a shortcut for selecting and pressing OK.
            tvAccounts.DoubleClick += OnAccountSelected;

            LoadPMProTokens(Kernel.DataSourceService.UserSettings.PMProTokenArray);

            // The sort descriptor keeps the table ordered by UserName ascending no matter how
            // objects were added.
            acAccounts.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("UserName", true) };
            
            if (DialogHost != null)
                DialogHost.OKButton.Bind(new NSString("enabled"), acAccounts, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
        }

        public void LoadPMProTokens(PMProToken[] pmproTokens)
        {
            // Sorts the passed array in place, so the caller's array is reordered too; the ordinal
            // compare puts uppercase before lowercase, so "Zed" comes before "adam".
            Array.Sort(pmproTokens, (pm1, pm2) => (string.CompareOrdinal(pm1.UserName, pm2.UserName)));

            foreach (var token in pmproTokens)
            {
                PMProTokenModel sessionModel = new PMProTokenModel(token);
                acAccounts.AddObject(sessionModel);
            }
        }

        void OnAccountSelected(object sender, EventArgs e)
        {
            // ClickedRow is negative when the double-click lands on the header or empty space, so
            // nothing happens there.
            if (PmProToken == null || tvAccounts.ClickedRow < 0)
            {
                return;
            }

            if (DialogHost != null)
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);                
        }
    }
}
