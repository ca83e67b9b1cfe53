/*
 * Builds the connection tab in code with a UIGrid. The grid has a name row (label, text field and
 * a create-account button) and a user name row, embedded under an 800 by 300 BaseView. Both text
 * fields write to DataSourceModel on each edit. They and the button are disabled while
 * DataSourceModel.IsEditingLocked is true, through the negating transformer. OnBeforeOKClick
 * rejects an empty user name or name. Release detaches the button handler that LoadView attached.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class HubPersonalConnectionTabViewController : BgalvoTecSourceViewController
    {
        #region Member Variables

        /// <summary>
        /// Kept as a field so Release can detach the Activated handler attached in LoadView.
        /// </summary>
        private UIButtonCell btnCreateFreeAccount;

        #endregion

        #region Properties

        /// <summary>
        /// The `as` cast yields null when the base data source is a different type. OnBeforeOKClick
        /// dereferences this property without a null check.
        /// </summary>
        public new Client.Scaffolds.HubPersonalConnectionDataSourceModel ConnectionDataSource
        {
            get { return base.ConnectionDataSource as Client.Scaffolds.HubPersonalConnectionDataSourceModel; }
        }

        #endregion

        #region Constructors

        public HubPersonalConnectionTabViewController(IntPtr handle) : base(handle)
        {
        }

        public HubPersonalConnectionTabViewController(NSCoder coder) : base(coder)
        {
        }

        public HubPersonalConnectionTabViewController(RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : base(dataSource)
        {
        }

        public HubPersonalConnectionTabViewController(string nibName, NSBundle bundle, RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : base(nibName, bundle, dataSource)
        {
        }

        #endregion

        #region NSViewController

        public override void LoadView()
        {
            var uIGrid = new Daldevel.UIGrid.UIGrid(nameof(HubPersonalConnectionTabViewController));
            var box = uIGrid.CreateBox();
            var rowName = box.CreateRow(32f);
            var rowUserName = box.CreateRow(32f);

            var lblName = new UILabelCell(UIResources.lblName, 160, true);
            var txtName = new UITextFieldCell(300) { RightPadding = 1 };
            txtName.NativeControl.Bind("value", this, "DataSourceModel.Name", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            txtName.NativeControl.Bind("enabled", this, "DataSourceModel.IsEditingLocked", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            this.btnCreateFreeAccount = new UIButtonCell(UIResources.butCreateAFreeAccount, true);
            btnCreateFreeAccount.NativeControl.Bind("enabled", this, "DataSourceModel.IsEditingLocked", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // This subscription is paired with the unsubscription in Release.
            btnCreateFreeAccount.NativeButton.Activated += this.BtnCreateFreeAccount_Activated;

            rowName.AddCells(lblName, txtName, btnCreateFreeAccount);

            var lblUserName = new UILabelCell(UIResources.lblUserName, 160, true);
            var txtUserName = new UITextFieldCell(300);
            txtUserName.NativeControl.Bind("value", this, "DataSourceModel.UserName", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            txtUserName.NativeControl.Bind("enabled", this, "DataSourceModel.IsEditingLocked", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            rowUserName.AddCells(lblUserName, txtUserName);

            this.View = new BaseView(new CoreGraphics.CGRect(0, 0, 800, 300));

            uIGrid.EmbedUnder(this.View);
        }

        #endregion

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The checks run in a fixed order: user name first, then name. Only the first failing
            // field produces a validation message, and OK is refused. A value made only of
            // whitespace counts as empty.
            if (String.IsNullOrWhiteSpace(this.ConnectionDataSource.UserName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (String.IsNullOrWhiteSpace(this.ConnectionDataSource.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The handler is detached only after the base release succeeds. A false result from the
        /// base leaves it attached.
        /// </summary>
        public override Boolean Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.btnCreateFreeAccount.NativeButton.Activated -= this.BtnCreateFreeAccount_Activated;

            return true;
        }

        /// <summary>
        /// Passes the click to the action service's account creation. No data from this tab is
        /// passed along.
        /// </summary>
        private void BtnCreateFreeAccount_Activated(object sender, EventArgs e)
        {
            Kernel.ActionService.CreateRDMOAccount();
        }
    }
}
