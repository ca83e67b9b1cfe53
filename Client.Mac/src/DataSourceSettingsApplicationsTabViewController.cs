/*
 * Builds the applications tab of the data source settings in code and binds its controls to the
 * DataSourceSettingsModel inherited from BgalvoTecSourceSettingsViewController. LoadView calls
 * GetContentControl, which lays out five titled boxes of rows on a UIGrid. Each control is tied to
 * a model property through Cocoa bindings, so edits go straight into the model and this class
 * needs no load or save code. The welcome page template button is the only control given an event
 * handler. It is kept in a field so that Release can detach that handler once the base class
 * agrees to release.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Macintosh.Presentation.Controllers;
using Client;
using Daldevel.UIGrid;
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client.MacMasterDetail;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// GetContentControl reads the inherited DataSourceSettingsModel when the view is loaded, and
    /// every binding and the one direct assignment in this class go to that model.
    /// </summary>
    public class DataSourceSettingsApplicationsTabViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Held as a field, not a local, so that Release can remove the Activated handler that
        /// GetContentControl attaches.
        /// </summary>
        private UIButtonCell btnWelcomePageTemplate;

        /// <summary>
        /// Used when a native object already exists for this controller and only its handle is
        /// passed in.
        /// </summary>
        public DataSourceSettingsApplicationsTabViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// The export lets the runtime create the controller when decoding it from an archive,
        /// through initWithCoder:.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsApplicationsTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes "NIB_NAME" and the main bundle to the base, but the LoadView override below
        /// builds the view in code.
        /// </summary>
        public DataSourceSettingsApplicationsTabViewController() : base("NIB_NAME", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Replaces the default view loading. The grid content goes inside a fresh BaseView.
        /// </summary>
        public override void LoadView()
        {
            NSView myView;
            myView = GetContentControl();
            View = new BaseView();
            View.AddSubview(myView);
            // The four constraints use multiplier 1 and constant 0 on the top, bottom, left and
            // right edges. This makes the content view exactly fill View, with no margin, whatever
            // size the host gives it.
            View.AddConstraints(new[]
            { NSLayoutConstraint.Create(myView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0), NSLayoutConstraint.Create(myView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0), NSLayoutConstraint.Create(myView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0), NSLayoutConstraint.Create(myView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0) });
        }

        /// <summary>
        /// Builds the tab as a UIGrid. Boxes are created first, then their rows, then the cells
        /// added into those rows. Most rows are checkbox rows. Rows that hold a text field, a
        /// label, or the number field with its stepper use CreateRow(32) instead.
        /// </summary>
        private NSView GetContentControl()
        {
            var grid = new UIGrid.UIGrid("ApplicationTabView");
            var gbAllowAccess                 = grid.CreateBox(UIResources.gbAllowAccess);
            var gbGeneral                     = grid.CreateBox(UIResources.gbGeneral);
            var gbPassword                    = grid.CreateBox(UIResources.gbPassword);
            var gbWelcomePage                 = grid.CreateBox(UIResources.gbWelcomePage);
            var gbSecurity                    = grid.CreateBox(UIResources.gbSecurity);

            // Each row holds the cells added to it in the order of the AddCell calls. Row 1 of
            // this box gets three platform checkboxes and row 2 gets two.
            var aa_rw_1 = gbAllowAccess.CreateCheckboxRow();
            var aa_rw_2 = gbAllowAccess.CreateCheckboxRow();

            var gen_rw_1 = gbGeneral.CreateCheckboxRow();
            var gen_rw_2 = gbGeneral.CreateCheckboxRow();
            var gen_rw_3 = gbGeneral.CreateCheckboxRow();

            var pwd_rw_1 = gbPassword.CreateCheckboxRow();
            var pwd_rw_2 = gbPassword.CreateCheckboxRow();
            var pwd_rw_3 = gbPassword.CreateCheckboxRow();

            var wp_rw_1 = gbWelcomePage.CreateCheckboxRow();
            var wp_rw_2 = gbWelcomePage.CreateRow(32);

            var sec_rw_1 = gbSecurity.CreateCheckboxRow();
            var sec_rw_2 = gbSecurity.CreateCheckboxRow();
            var sec_rw_3 = gbSecurity.CreateRow(32);
            var sec_rw_4 = gbSecurity.CreateCheckboxRow();
            var sec_rw_5 = gbSecurity.CreateCheckboxRow();
            var sec_rw_6 = gbSecurity.CreateRow(32);

            // binOption pushes text into the model as it is typed, not only when editing ends.
            // negateOption inverts a boolean, so binding Hidden to a flag through it shows a
            // control only while that flag is true.
            var binOption = new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true };
            var negateOption = new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName.ToString() };

            // gbAllowAccess
            var chkAllowWindows = new UICheckBoxCell(UIResources.lblWindows, 150);
            chkAllowWindows.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowAccessWindowsRDM_Property);
            aa_rw_1.AddCell(chkAllowWindows);

            var chkAllowAndroid = new UICheckBoxCell(UIResources.lblRDMAndroid, 150);
            chkAllowAndroid.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowAccessAndroidRDM_Property);
            aa_rw_1.AddCell(chkAllowAndroid);

            var chkAllowLinux = new UICheckBoxCell(UIResources.lblRDMLinux, 150);
            chkAllowLinux.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowAccessLinuxRDM_Property);
            aa_rw_1.AddCell(chkAllowLinux);

            var chkAllowMac = new UICheckBoxCell(UIResources.lblMacOS, 150);
            chkAllowMac.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowAccessMacRDM_Property);
            // The macOS option is the one access setting the user cannot change here. Its checkbox
            // is disabled, and the model's AllowAccessMacRDM is set to true each time the view is
            // built.
            chkAllowMac.Enabled = false;
            this.DataSourceSettingsModel.AllowAccessMacRDM = true;
            aa_rw_2.AddCell(chkAllowMac);

            var chkAllowIOS = new UICheckBoxCell(UIResources.lblRDMiOS, 150);
            chkAllowIOS.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowAccessIOSRDM_Property);
            aa_rw_2.AddCell(chkAllowIOS);

            // gbGeneral
            var chkAllowLocalSpecific = new UICheckBoxCell(UIResources.lblAllowLocalSpecificSettings, 300);
            chkAllowLocalSpecific.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowLocalSpecificSettings_Property);
            gen_rw_1.AddCell(chkAllowLocalSpecific);

            var chkDisableQuickConnect = new UICheckBoxCell(UIResources.lblDisableQuickConnect, 300);
            chkDisableQuickConnect.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableQuickConnect_Property);
            gen_rw_1.AddCell(chkDisableQuickConnect);

            var chkAllowLocalTemplates = new UICheckBoxCell(UIResources.lblAllowLocalTemplates, 300);
            chkAllowLocalTemplates.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowLocalTemplates_Property);
            gen_rw_2.AddCell(chkAllowLocalTemplates);

            var chkDisableRdmAgentAndJump = new UICheckBoxCell(UIResources.lblDisableRdmAgentAndJump, 300);
            chkDisableRdmAgentAndJump.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableRdmAgentAndJump_Property);
            gen_rw_2.AddCell(chkDisableRdmAgentAndJump);

            var chkDisableDragAndDrop = new UICheckBoxCell(UIResources.lblDisableDragAndDrop, 300);
            chkDisableDragAndDrop.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableDragAndDrop_Property);
            gen_rw_3.AddCell(chkDisableDragAndDrop);

            var chkDisableStackTrace = new UICheckBoxCell(UIResources.lblDisableStackTrace, 300);
            chkDisableStackTrace.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableStackTrace_Property);
            gen_rw_3.AddCell(chkDisableStackTrace);

            // gbPassword

            var chkAllowLocalPasswordTemplate = new UICheckBoxCell(UIResources.lblAllowLocalPasswordTemplate);
            chkAllowLocalPasswordTemplate.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_AllowLocalPasswordTemplate_Property);
            pwd_rw_1.AddCell(chkAllowLocalPasswordTemplate);

            var chkDisallowDataSourcePassword = new UICheckBoxCell(UIResources.lblDisableDataSourcePassword);
            chkDisallowDataSourcePassword.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableDataSourcePassword_Property);
            pwd_rw_2.AddCell(chkDisallowDataSourcePassword);

            var chkDisableLocalPassword = new UICheckBoxCell(UIResources.lblDisableLocalPassword);
            chkDisableLocalPassword.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DisableLocalPassword_Property);
            pwd_rw_3.AddCell(chkDisableLocalPassword);

            // gbWelcomePage

            var chkUseHtmlWelcomePage = new UICheckBoxCell(UIResources.chkUseWebOrHtmlWelcomePage);
            chkUseHtmlWelcomePage.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_UseHtmlWelcomePage_Property);
            wp_rw_1.AddCell(chkUseHtmlWelcomePage);

            var txtHtmlWelcomePage = new UITextFieldCell(400) { RightPadding = 1 };
            // The welcome page text is bound with binOption, so the model follows every keystroke.
            txtHtmlWelcomePage.NativeTextField.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_HtmlWelcomePage_Property, binOption);
            wp_rw_2.AddCell(txtHtmlWelcomePage);

            // The button shares wp_rw_2 with the text field. Its handler opens a page derived from
            // the model's DefaultHtmlWelcomePage, not the text typed in the field.
            btnWelcomePageTemplate = new UIButtonCell(Resources.NavWebTemplate, true);
            btnWelcomePageTemplate.Activated += this.btnWelcomePageTemplate_Activated;
            wp_rw_2.AddCell(btnWelcomePageTemplate);

            // gbSecurity

            var chkEnforceWindowsAppPassword = new UICheckBoxCell(UIResources.lblForceApplicationPasswordWindows);
            chkEnforceWindowsAppPassword.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_ForceApplicationPasswordWindows_Property);
            sec_rw_1.AddCell(chkEnforceWindowsAppPassword);

            var chkEnforceGoogleAppPassword = new UICheckBoxCell(UIResources.lblForceApplicationPasswordGoogle);
            chkEnforceGoogleAppPassword.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_ForceApplicationPasswordGoogle_Property);
            sec_rw_2.AddCell(chkEnforceGoogleAppPassword);

            // This label heads the disconnect options. It is followed by the five checkboxes on
            // sec_rw_4 and sec_rw_5, all width 250.
            var lblDisconnect = new UILabelCell(UIResources.lblDisconnectDataSource, 300, false);
            lblDisconnect.NativeLabel.Alignment = NSTextAlignment.Left;
            lblDisconnect.NativeLabel.Alignment = NSTextAlignment.Left;
            sec_rw_3.AddCell(lblDisconnect);

            var chkMinimize = new UICheckBoxCell(UIResources.lblOnMinimize, 250);
            chkMinimize.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnMinimizeDataSource_Property);
            sec_rw_4.AddCell(chkMinimize);

            var chkLock = new UICheckBoxCell(UIResources.lblOnWindowsLock, 250);
            chkLock.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnWindowsLockDataSource_Property);
            sec_rw_4.AddCell(chkLock);

            var chkGoOffline = new UICheckBoxCell(UIResources.lblOnGoOffline, 250);
            chkGoOffline.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnGoOfflineDataSource_Property);
            sec_rw_4.AddCell(chkGoOffline);

            var chkIdle = new UICheckBoxCell(UIResources.lblOnIdle, 250);
            chkIdle.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnIdleDataSource_Property);
            sec_rw_5.AddCell(chkIdle);

            var chkStandby = new UICheckBoxCell(UIResources.lblOnStandby, 250);
            chkStandby.NativeButton.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnStandbyDataSource_Property);
            sec_rw_5.AddCell(chkStandby);

            // The number field and the stepper are both bound to the same DurationIdle property
            // and both get the bounds 0 and 60000, so a change in either one shows in the other.
            // The field also passes the value through NullToZeroTransformer and updates
            // continuously.
            var nuxDurationIdle = new UINumFieldCell(100, 0, 60000) { RightPadding = 1 };
            nuxDurationIdle.NativeTextField.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DurationIdle_Property, new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            // Hidden is bound through negateOption to OnIdleDataSource. With the idle checkbox
            // cleared the flag is false, negated to true, and the field is hidden. Checking the
            // box shows it again. The stepper and the minutes label use the same binding, so all
            // three appear and disappear together.
            nuxDurationIdle.NativeTextField.Bind("Hidden", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnIdleDataSource_Property, negateOption);
            var stpDurationIdle = new UIStepperCell(0, 60000);
            stpDurationIdle.NativeStepper.Bind("Value", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_DurationIdle_Property);
            stpDurationIdle.NativeStepper.Bind("Hidden", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnIdleDataSource_Property, negateOption);
            sec_rw_6.AddCell(nuxDurationIdle);
            sec_rw_6.AddCell(stpDurationIdle);

            var lblDuration = new UILabelCell(UIResources.lblMinutes, 50, false);
            lblDuration.NativeLabel.Bind("Hidden", this.DataSourceSettingsModel, BgalvoTecSourceSettingsModel.MmapDs_OnIdleDataSource_Property, negateOption);
            sec_rw_6.AddCell(lblDuration);

            // The returned view is what LoadView places inside BaseView and pins to its edges.
            return grid.GetView();
        }

        /// <summary>
        /// Release follows the base's decision. If the base refuses, this returns false at once and
        /// leaves the button handler attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Relies on GetContentControl having already run, because that is where
            // btnWelcomePageTemplate is assigned.
            btnWelcomePageTemplate.Activated -= this.btnWelcomePageTemplate_Activated;
            return true;
        }

        /// <summary>
        /// Builds an address from the model's DefaultHtmlWelcomePage and hands it to
        /// Kernel.WebBrowserService.OpenBrowser.
        /// </summary>
        private void btnWelcomePageTemplate_Activated(object sender, EventArgs e)
        {
            // Each occurrence of the fixed string in the default page is replaced by "/". For
            // example, a value ending with that string then ends with a slash, which the next step
            // removes.
            string topImageSrc = this.DataSourceSettingsModel.DefaultHtmlWelcomePage.Replace("https://demo-vault.example/images/logo_240.png", "/");
            // TrimEnd strips every trailing slash, not just one, so "x//" becomes "x". A value
            // with no trailing slash is left as it is.
            if (topImageSrc.EndsWith("/"))
            {
                topImageSrc = topImageSrc.TrimEnd('/');
            }

            var result = Kernel.WebBrowserService.OpenBrowser(topImageSrc);
        }
    }
}
