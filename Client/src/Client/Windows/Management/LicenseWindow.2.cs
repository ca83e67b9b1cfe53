/*
 * Shows a modal dialog for editing one data-source license. A general settings page is always
 * stacked, and a user-assignment page is added when the license is not a module and the data
 * source supports users. The public constructor creates the builder and delegates to the private
 * one, which wires the widgets, registers the window as an option-change dispatcher and builds the
 * pages; only afterwards does it signal that the dispatcher is ready. Option changes raised by one
 * page are relayed to the other pages. On OK, both pages are validated before the serial, the JWT
 * serial and the auto-assign flag are copied back onto the edited license.
 */
using System;

using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Management.License;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

using Gdk;

using Gtk;

using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Management
{
    public class LicenseWindow : BaseModalDialog, IOptionChangeDispatcher 
    {
        const string GENERAL = "general";
        const string ASSIGNED_TO = "assignedTo";

        [UI]
        readonly Stack stack = null;
        [UI]
        readonly Label lblID = null, lblIDTitle = null;


        private readonly BaseConnectionDataSource dataSource;
        private readonly DataSourceLicense dataSourceLicense;
        private LicenseGeneralSettingsView licenseGeneralSettingsView;
        private LicenseAssignUserSettingsView licenseAssignUserSettingsView;
        
        /// <summary>
        /// The ready signal is sent here, after the private constructor has created and stacked the
        /// pages, so no option change is dispatched to a half-built window.
        /// </summary>
        public LicenseWindow(BaseConnectionDataSource dataSource, DataSourceLicense license, LicenseEditMethod licenseEditMethod = LicenseEditMethod.General) : this(dataSource, license, BuilderHelper.CreateBuilder(),licenseEditMethod)
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        private LicenseWindow(BaseConnectionDataSource dataSource, DataSourceLicense license, Builder builder, LicenseEditMethod licenseEditMethod = LicenseEditMethod.General) : base(builder.GetRawOwnedObject("LicenseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Registration happens before any page exists. It is undone from the Destroyed handler
            // below.
            OptionChangeManager.RegisterDispatcher(this, false);

            Destroyed += (sender, args) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };

            this.dataSource = dataSource;
            this.dataSourceLicense = license ;

            this.lblIDTitle.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblID + ":";
            // The license ID is shown in upper case.
            this.lblID.Text = this.dataSourceLicense.ID.ToString().ToUpper();

            this.licenseGeneralSettingsView = new LicenseGeneralSettingsView(this.dataSource, license, licenseEditMethod);
            this.stack.AddTitled(licenseGeneralSettingsView, GENERAL, Daldevel.RemoteDesktopManager.Properties.UIResources.lblGeneral);
            // Module licenses, and data sources without user support, never get an assignment
            // view, so the field stays null and ModifiedUsers returns an empty array.
            if (!license.IsModule && this.dataSource.Security.IsUserSupported)
            {
                this.licenseAssignUserSettingsView = new LicenseAssignUserSettingsView(this.dataSource, license, licenseEditMethod);
                // In General mode the assignment view is created but not stacked, and the
                // constructor ends here, skipping the Assign-mode switch. DispatchSignal can still
                // stack the view later, once a validated license turns out not to be a module.
                if(licenseEditMethod == LicenseEditMethod.General) return;
                this.stack.AddTitled(licenseAssignUserSettingsView, ASSIGNED_TO, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAssignedTo);
            }
            // Assign mode opens directly on the assignment page, with no transition animation.
            if (licenseEditMethod == LicenseEditMethod.Assign)
            {
                this.stack.SetVisibleChildFull(ASSIGNED_TO, StackTransitionType.None);
            }
        }

        #region Override

        public bool IsReady { get; set; }

        #endregion

        /// <summary>
        /// Returns an empty array rather than null when there is no assignment view.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers => this.licenseAssignUserSettingsView?.ModifiedUsers ?? new LicenseAssignmentEntity[]{};

        #region Option Change Manager

        /// <summary>
        /// A false IsNewValidatedLicenseModule value reveals the assignment page kept hidden in
        /// General mode. Every option change is then forwarded to the pages.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            if (optionName == "IsNewValidatedLicenseModule" && option is bool isModule)
            {
                if (!isModule && licenseAssignUserSettingsView != null)
                {
                    stack.AddTitled(licenseAssignUserSettingsView, ASSIGNED_TO, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAssignedTo);
                }
            }

            // Each stack child that implements IOptionChangeAware receives the change, except the
            // sender, so a page is not notified of its own change.
            foreach (var child in stack.Children)
            {
                if(child == sender) continue;
                if (child is IOptionChangeAware receiver)
                {
                    receiver.OptionChanged(optionName, option);
                }
            }
        }

        #endregion Option Change Manager

        #region Widget Event Handlers

        void OnOk(object sender, EventArgs args)
        {
            if (!this.licenseGeneralSettingsView.ValidateData()) return;
            // The assignment page is validated against the license and the IsNew flag currently
            // held by the general page. It is skipped for modules and for data sources without
            // user support, matching the cases in which that view was never created.
            if (!this.dataSourceLicense.IsModule && (this.dataSource.Security.IsUserSupported && !this.licenseAssignUserSettingsView.ValidateData(licenseGeneralSettingsView.License ,licenseGeneralSettingsView.IsNew))) return;
            // Only these three values are copied back to the edited license. The dialog then
            // responds Ok and hides itself, and the caller reads the result.
            this.dataSourceLicense.Serial = this.licenseGeneralSettingsView.License.Serial;
            this.dataSourceLicense.SerialJwt = this.licenseGeneralSettingsView.License.SerialJwt;
            this.dataSourceLicense.IsAutoAssigned = this.licenseGeneralSettingsView.License.IsAutoAssigned;
            Respond(ResponseType.Ok);
            Hide();
        }

        #endregion Widget Event Handlers
    }
}
