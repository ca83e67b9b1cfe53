/*
 * Builds the Applications tab of the data source settings in code, as a grid of boxes whose
 * checkbox, text, number, stepper and button cells are tied to properties of
 * DataSourceSettingsModel through Cocoa bindings. LoadView calls CreateView, which lays out the
 * rows, binds each input cell, and returns the grid's view. LoadView then pins that view to every
 * edge of a new BaseView root. Edits go straight into the model through the bindings, and the
 * controller keeps no copy of the values. The welcome page button is the only cell wired through
 * an event; its handler opens a page built from DefaultHtmlWelcomePage, and Release detaches it.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using AppKit;
using CoreImage;
using Foundation;
using SystemConfiguration;
using CoreGraphics;
using Client;
using Newtonsoft.Json;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Presentation.Forms;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceSettingsApplicationsTabViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// The only cell kept in a field, because Release has to remove its Activated handler. It
        /// is assigned in CreateView, so it stays null until LoadView has run.
        /// </summary>
        private UIButtonCell _openWelcomePageBuilder;

        /// <summary>
        /// None of the constructors builds any UI; each only forwards to the base class. The view
        /// is created later, in LoadView.
        /// </summary>
        public DataSourceSettingsApplicationsTabViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is created from an archive through initWithCoder:.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsApplicationsTabViewController(NSCoder coder)
            : base(coder)
        {

        }
        /// <summary>
        /// Passes a nib name and the main bundle to the base class, but LoadView below builds the
        /// view in code anyway.
        /// </summary>
        public DataSourceSettingsApplicationsTabViewController() : base("DataSourceSettingsApplicationsTabViewController", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Overrides view loading without calling base.LoadView, so the whole view tree comes from
        /// CreateView.
        /// </summary>
        public override void LoadView()
        {
            var view = CreateView();

            this.View = new BaseView();
            this.View.AddSubview(view);
            // Each edge of the grid view is tied to the same edge of the root with multiplier 1
            // and constant 0, so the grid fills the root exactly.
            this.View.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
            });
            // The subview is added before the constraints are attached to the root view. Both items
            // belong to this.View, so the root view holds the constraints.


        }

        /// <summary>
        /// The base class is released first. If it returns false, this returns false too and the
        /// handler stays attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Removes the handler the button holds on this controller, so the button no longer
            // refers back to it.
            _openWelcomePageBuilder.Activated -= _openWelcomePageBuilder_Activated;

            return true;
        }

        private NSView CreateView()
        {
            // The string passed here is the grid's name. All cells built below end up inside this
            // grid.
            UIGrid.UIGrid _grid = new Daldevel.UIGrid.UIGrid("DataSourceSettingsApplicationsTabView");

            // Five boxes are created here. Each row below is made by one of these boxes, so which
            // box a row sits in is fixed at creation.
            UIBox boxAllowAccess = _grid.CreateBox(UIResources.gbAllowAccess);
            UIBox boxGeneral = _grid.CreateBox(UIResources.gbGeneral);
            UIBox boxPassword = _grid.CreateBox(UIResources.gbPassword);
            UIBox boxWelcomePage = _grid.CreateBox(UIResources.gbWelcomePage);
            UIBox boxSecurity = _grid.CreateBox(UIResources.gbSecurity);

            // All rows are created up front, and cells are attached later by row variable. A
            // cell's row therefore depends on which variable it is added to, not on where the
            // AddCell call appears in the code.
            UIRow rowAllowAccessWindows = boxAllowAccess.CreateCheckboxRow();
            UIRow rowAllowAccessLocalSpecific = boxAllowAccess.CreateCheckboxRow();

            UIRow rowAllowList = boxGeneral.CreateCheckboxRow();
            UIRow rowGeneralDisLocal = boxGeneral.CreateCheckboxRow();
            UIRow rowGeneralDisExtNIramDragDrop = boxGeneral.CreateCheckboxRow();

            UIRow rowPwdTpl = boxPassword.CreateCheckboxRow();
            UIRow rowPwdDisDataSource = boxPassword.CreateCheckboxRow();
            UIRow rowPwdDisLocalPwd = boxPassword.CreateCheckboxRow();

            UIRow rowWelcomePageQuickConnect = boxWelcomePage.CreateCheckboxRow();
            // Rows that hold a text field, a label or the minute cells use CreateRow with 32
            // instead of CreateCheckboxRow. Each of them passes the same value.
            UIRow rowWelcomePageUrl = boxWelcomePage.CreateRow(32, default);

            UIRow rowSecurityForcePasswordWin = boxSecurity.CreateCheckboxRow();
            UIRow rowSecurityForcePasswordGoogle = boxSecurity.CreateCheckboxRow();
            UIRow rowSecurityDisconnectTitle = boxSecurity.CreateRow(32, default);
            UIRow rowSecurityOnMinimise = boxSecurity.CreateCheckboxRow();
            UIRow rowSecurityOnIdleStandby = boxSecurity.CreateCheckboxRow();
            UIRow rowSecurityAfterMinutes = boxSecurity.CreateRow(32, default);

            // With ContinuouslyUpdatesValue, the bound text is written to the model on each edit
            // rather than only when editing ends. The welcome page URL field uses these options.
            var _bindingEditOnValidate = new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true };
            // This uses no transformer, so the bound enabled state follows the model flag.
            var _bindingconvertBool = new NSObjectExtensions.BindingOptions();

            //
            // All Access
            //
            var _chkAllowAccessWindows = new UICheckBoxCell(UIResources.lblWindows, 150);
            // Key paths are plain strings, so the compiler does not check them. A name that does
            // not match a property on DataSourceSettingsModel only shows up at run time.
            _chkAllowAccessWindows.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowAccessWindowsRDM", null);
            rowAllowAccessWindows.AddCell(_chkAllowAccessWindows);

            var _chkAllowAccessMobile = new UICheckBoxCell(UIResources.lblRDMAndroid, 150);
            _chkAllowAccessMobile.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowAccessMobile", null);
            // Windows, Android and Linux share the first access row at width 150 each. macOS and
            // iOS go on the second row.
            rowAllowAccessWindows.AddCell(_chkAllowAccessMobile);

            var _chkAllowAccessLinux = new UICheckBoxCell(UIResources.lblRDMLinux, 150);
            _chkAllowAccessLinux.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowAccessLinuxRDM", null);
            rowAllowAccessWindows.AddCell(_chkAllowAccessLinux);

            var _chkAllowAccessMacOS = new UICheckBoxCell(UIResources.lblMacOS, 150);
            _chkAllowAccessMacOS.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowAccessMacRDM", null);
            // Disabling the cell stops the user from changing the macOS flag.
            _chkAllowAccessMacOS.Enabled = false;
            // This is set on the model each time the view is built, so a stored false is replaced
            // with true whenever the tab loads.
            DataSourceSettingsModel.AllowAccessMacRDM = true; // force mac to true
            rowAllowAccessLocalSpecific.AddCell(_chkAllowAccessMacOS);

            var _chkAllowAccessIos = new UICheckBoxCell(UIResources.lblRDMiOS, 150);
            _chkAllowAccessIos.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowAccessIosRDM", null);
            rowAllowAccessLocalSpecific.AddCell(_chkAllowAccessIos);

            var _chkAllowAccessLocalSpecific = new UICheckBoxCell(UIResources.lblAllowLocalSpecificSettings, 300);
            _chkAllowAccessLocalSpecific.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowLocalSpecificSettings", null);
            // rowAllowList was made by boxGeneral, so this cell appears in the General box, next
            // to the DisableQuickConnect cell added below.
            rowAllowList.AddCell(_chkAllowAccessLocalSpecific);
  
            //
            // General
            // 
            var _chkAllowListPublicIP = new UICheckBoxCell(UIResources.lblDisableQuickConnect, 300);
            // This cell is bound to DisableQuickConnect and shares rowAllowList with the local
            // specific settings cell.
            _chkAllowListPublicIP.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableQuickConnect", null);
            rowAllowList.AddCell(_chkAllowListPublicIP);

            var _chkAllowLocalTemplates = new UICheckBoxCell(UIResources.lblAllowLocalTemplates, 300);
            _chkAllowLocalTemplates.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowLocalTemplates", null);
            rowGeneralDisLocal.AddCell(_chkAllowLocalTemplates);

            var _chkDisableRdmAgentAndJump = new UICheckBoxCell(UIResources.lblDisableRdmAgentAndJump, 300);
            _chkDisableRdmAgentAndJump.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableRdmAgentAndJump", null);
            rowGeneralDisLocal.AddCell(_chkDisableRdmAgentAndJump);

            var _chkDisableDragDrop = new UICheckBoxCell(UIResources.lblDisableDragAndDrop, 300);
            _chkDisableDragDrop.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableDragAndDrop", null);
            rowGeneralDisExtNIramDragDrop.AddCell(_chkDisableDragDrop);

            var _chkDisableStackTrace = new UICheckBoxCell(UIResources.lblDisableStackTrace, 300);
            _chkDisableStackTrace.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableStackTrace", null);
            rowGeneralDisExtNIramDragDrop.AddCell(_chkDisableStackTrace);

            //
            // Password
            //
            var _chkCompressTemplates = new UICheckBoxCell(UIResources.lblAllowLocalPasswordTemplate);
            // The password cells have no width argument, and each one gets its own row.
            _chkCompressTemplates.NativeButton.Bind("NSValue", DataSourceSettingsModel, "AllowLocalPasswordTemplate", null);
            rowPwdTpl.AddCell(_chkCompressTemplates);
            
            var _chkUseDataSourcePassword = new UICheckBoxCell(UIResources.lblDisableDataSourcePassword);
            _chkUseDataSourcePassword.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableRepositoryPassword", null);
            rowPwdDisDataSource.AddCell(_chkUseDataSourcePassword);

            var _chkDisableLocalPassword = new UICheckBoxCell(UIResources.lblDisableLocalPassword);
            _chkDisableLocalPassword.NativeButton.Bind("NSValue", DataSourceSettingsModel, "DisableLocalPassword", null);
            rowPwdDisLocalPwd.AddCell(_chkDisableLocalPassword);

            //
            // Welcome Page
            //
            var _chkShowWelcomeWeb = new UICheckBoxCell(UIResources.chkUseWebOrHtmlWelcomePage);
            _chkShowWelcomeWeb.NativeButton.Bind("NSValue", DataSourceSettingsModel, "ShowWelcomePage", null);
            rowWelcomePageQuickConnect.AddCell(_chkShowWelcomeWeb);

            var txtsrc = new UITextFieldCell(400) { RightPadding = 1 };
            // The text field uses the continuous options, so WelcomePageUrl changes while the user
            // types.
            txtsrc.NativeTextField.Bind("NSValue", DataSourceSettingsModel, "WelcomePageUrl", _bindingEditOnValidate);
            _openWelcomePageBuilder = new UIButtonCell(Resources.NavWebTemplate, true);
            // The handler is attached here and detached in Release. Building the view a second
            // time would assign a new button to the field without detaching the first one.
            _openWelcomePageBuilder.Activated += _openWelcomePageBuilder_Activated;

            rowWelcomePageUrl.AddCell(txtsrc);
            rowWelcomePageUrl.AddCell(_openWelcomePageBuilder);

            //
            // Securities
            //
            var _chkForcePasswordWin = new UICheckBoxCell(UIResources.lblForceApplicationPasswordWindows);
            _chkForcePasswordWin.NativeButton.Bind("NSValue", DataSourceSettingsModel, "ForcePasswordFormWindows", null);
            rowSecurityForcePasswordWin.AddCell(_chkForcePasswordWin);

            var _chkForcePasswordGoogle = new UICheckBoxCell(UIResources.lblForceApplicationPasswordGoogle);
            _chkForcePasswordGoogle.NativeButton.Bind("NSValue", DataSourceSettingsModel, "ForcePasswordFormGoogle", null);
            rowSecurityForcePasswordGoogle.AddCell(_chkForcePasswordGoogle);

            // This label has no binding. It only heads the disconnect checkboxes in the rows
            // below.
            var labDisconnect = new UILabelCell(UIResources.lblDisconnectDataSource, 300, false);
            labDisconnect.NativeLabel.Alignment = NSTextAlignment.Left;
            rowSecurityDisconnectTitle.AddCell(labDisconnect);
            
            //
            // Securities - Disconnect
            //
            var __chkAllowDisconnectOnMinimize = new UICheckBoxCell(UIResources.lblOnMinimize, 250);
            // Minimize, Windows lock and go offline share one row at width 250 each. Idle and
            // standby share the next row.
            __chkAllowDisconnectOnMinimize.NativeButton.Bind("NSValue", DataSourceSettingsModel, "CloseOnMinimize", null);
            rowSecurityOnMinimise.AddCell(__chkAllowDisconnectOnMinimize);

            var _chkAllowDisconnectOnWindowsLock = new UICheckBoxCell(UIResources.lblOnWindowsLock, 250);
            _chkAllowDisconnectOnWindowsLock.NativeButton.Bind("NSValue", DataSourceSettingsModel, "CloseOnWindowsLocked", null);
            rowSecurityOnMinimise.AddCell(_chkAllowDisconnectOnWindowsLock);

            var _chkAllowOnGoOffline = new UICheckBoxCell(UIResources.lblOnGoOffline, 250);
            _chkAllowOnGoOffline.NativeButton.Bind("NSValue", DataSourceSettingsModel, "CloseOnOffline", null);
            rowSecurityOnMinimise.AddCell(_chkAllowOnGoOffline);

            var _chkAllowDisconnectOnIdle = new UICheckBoxCell(UIResources.lblOnIdle, 250);
            _chkAllowDisconnectOnIdle.NativeButton.Bind("NSValue", DataSourceSettingsModel, "CloseOnIdle", null);
            rowSecurityOnIdleStandby.AddCell(_chkAllowDisconnectOnIdle);

            var _chkAllowDisconnectOnStandBy = new UICheckBoxCell(UIResources.lblOnStandby, 250);
            _chkAllowDisconnectOnStandBy.NativeButton.Bind("NSValue", DataSourceSettingsModel, "CloseOnStandby", null);
            rowSecurityOnIdleStandby.AddCell(_chkAllowDisconnectOnStandBy);

            // The bounds 0 and 60000 are the same ones passed to the stepper below. Change both
            // together so the two cells accept the same values.
            var _numSessionTimeoutCellMinute = new UINumFieldCell(100, 0, 60000) { RightPadding = 1 };
            // The text field's IdleMinutes binding has a value transformer, while the stepper's
            // binding to the same key has none. Both write to the same model property.
            _numSessionTimeoutCellMinute.NativeTextField.Bind("NSValue", DataSourceSettingsModel, "IdleMinutes", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            // This field, the stepper and the minutes label take their enabled state from
            // CloseOnIdle through the same binding options. Keep all three on the same
            // binding options so they always switch together.
            _numSessionTimeoutCellMinute.NativeTextField.Bind("NSEnabled", DataSourceSettingsModel, "CloseOnIdle", _bindingconvertBool);
            UIStepperCell _stepperCell = new UIStepperCell(0, 60000);
            // The field and the stepper are both bound to IdleMinutes, so a change made in one
            // reaches the other through the model.
            _stepperCell.NativeStepper.Bind("NSValue", DataSourceSettingsModel, "IdleMinutes", null);
            // With CloseOnIdle false, the stepper is disabled along with the field and the label.
            _stepperCell.NativeStepper.Bind("NSEnabled", DataSourceSettingsModel, "CloseOnIdle", _bindingconvertBool);
            rowSecurityAfterMinutes.AddCell(_numSessionTimeoutCellMinute);
            rowSecurityAfterMinutes.AddCell(_stepperCell);

            var _panel2LabelMinutes = new UILabelCell(UIResources.lblMinutes, 50, false);
            // The minutes label is gated the same way, so the whole row greys out together.
            _panel2LabelMinutes.NativeLabel.Bind("NSEnabled", DataSourceSettingsModel, "CloseOnIdle", _bindingconvertBool);
            rowSecurityAfterMinutes.AddCell(_panel2LabelMinutes);

            // Cells are reachable only through the grid. The returned view is what LoadView pins
            // inside the root.
            return _grid.GetView();
        }

        /// <summary>
        /// Ignores sender and e. Its URL comes from DefaultHtmlWelcomePage, not from the
        /// WelcomePageUrl field bound above.
        /// </summary>
        private void _openWelcomePageBuilder_Activated(object sender, EventArgs e)
        {
            // Each occurrence of RDPlaceHolder_Version is replaced with _site_. For example, a
            // default ending in "/RDPlaceHolder_Version" then ends in "/_site_".
            var url = DataSourceSettingsModel.DefaultHtmlWelcomePage.Replace("RDPlaceHolder_Version", "_site_");

            if (url.EndsWith("_site_"))
            {
                url = url.TrimEnd('/');
            }

            // Hands the final string to Kernel.WebBrowserService to open in a browser. Nothing is
            // written back to the model.
            Kernel.WebBrowserService.OpenBrowser(url);
        }
    }
}
