/*
 * Settings editor for email account data entries, chosen for the email descriptor type through the
 * EditorForTypeDescriptor attribute. The descriptor constructor builds four tab pages (General,
 * POP3, IMAP and SMTP), each with its own child controller. LoadView then turns each page into a
 * tab of the nib's tab view and binds each child's ConnectionModel and HasConnection to this
 * controller, so all tabs edit the same model. OnBeforeOKClick lets the dialog close at once when
 * the entry has no email connection type info.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Reports;


using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;

using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Client;
using Daldevel.RemoteDesktopManager.Utils.Mac;


namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptorAttribute(typeof(DataEntryEmailAccountConnectionTypeDescriptor))]
    [Register("EmailDataEntrySettingsViewController")]
    public class EmailDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Variables

        /// <summary>
        /// Set only in the descriptor constructor, which therefore has to run before LoadView
        /// iterates it.
        /// </summary>
        readonly TabPage<BaseSettingsViewController>[] _tabPages;

        #endregion

        #region Constructors

        public EmailDataEntrySettingsViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmailDataEntrySettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public EmailDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "EmailDataEntryControl", NSBundle.MainBundle)
        {
            // Tab order follows array order, and every child gets the same descriptor as this
            // controller.
            this._tabPages = new[]
            {
                new TabPage<BaseSettingsViewController>(
                    UIResources.gbGeneral,
                    new EmailDataEntrySettings.GeneralTabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(
                    UIResources.gbPOP3,
                    new EmailDataEntrySettings.POP3TabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(
                    UIResources.gbIMAP,
                    new EmailDataEntrySettings.IMAPTabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(
                    UIResources.gbSMTP,
                    new EmailDataEntrySettings.SMTPTabViewController(this.ConnectionTypeDescriptor))
            };
        }

        #endregion

        #region Properties

        public new EmailDataEntrySettingsView View
        {
            get {
                return (EmailDataEntrySettingsView)base.View;
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        NSTabView tvSettingsDetails { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (tvSettingsDetails != null)
            {
                tvSettingsDetails.Dispose();
                tvSettingsDetails = null;
            }
        }

        #endregion

        public override void LoadView()
        {
            base.LoadView();

            this._tabPages.ForEach((tabPage) => {
                var description = new NSTabViewItem();
                description.Label = tabPage.Label;
                if (tabPage.ViewController != null)
                {
                    // Binding rather than copying keeps each child's model in step when this
                    // controller's ConnectionModel or HasConnection changes later.
                    tabPage.ViewController.Bind("ConnectionModel".ToNSString(), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
                    tabPage.ViewController.Bind("HasConnection".ToNSString(), this, "HasConnection", ObjectHelper.NSDictionaryEmpty);
                    description.View = tabPage.ViewController.View;
                }
                // The item is added even without a child controller, which leaves that tab with no
                // custom view.
                tvSettingsDetails.Add(description);
            });
        }

        /// <summary>
        /// Returns true to accept OK without the base checks when the data entry lists no
        /// EmailAccount connection type info; otherwise the base decision stands, and unlike the
        /// Other editor nothing is committed here.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            var cti = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.EmailAccount);
            if (cti == null)
            {
                return true;
            }

            return base.OnBeforeOKClick();
        }
    }
}
