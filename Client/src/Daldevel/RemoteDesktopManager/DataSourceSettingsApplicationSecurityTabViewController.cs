/*
 * Builds the security tab of the data source settings dialog as a grid of popups, checkboxes and a
 * numeric field. Almost all of them are bound through Cocoa key paths, either to this controller's
 * exported properties or to self.dataSourceSettingsModel. LoadView folds the stored force flags
 * into one local password mode, and OnBeforeOKClick writes that mode and the chosen template back
 * into the model. Six auto-lock flags are observed so that OndisconnectActionChanged can enable
 * the reconnect checkbox and show the idle-time controls. The two popup source arrays are built on
 * first read and then cached for the controller's lifetime.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using AppKit;
    using Client;
    using Client.Scaffolds;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Constants;
    using Daldevel.RemoteDesktopManager.KeyChain;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.UIGrid;
    using Daldevel.Utils;
    using Foundation;

    public partial class DataSourceSettingsApplicationSecurityTabViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Backs the enabled state of the reconnect checkbox; it is written only through
        /// CanAutomaticallyReconnect so that the binding is notified.
        /// </summary>
        private bool canAutomaticallyReconnect;
        /// <summary>
        /// Holds the raw mode behind the force-mode popup; LoadView assigns it directly before the
        /// popup is bound, and the exported property wraps it for the binding.
        /// </summary>
        private ApplicationPasswordMode selectedApplicationPasswordMode;
        private PasswordConfigurationModel selectedApplicationTemplate;
        private Boolean showIdleTime;

        /// <summary>
        /// Both arrays start null and are filled on first read by their exported getters, so every
        /// binding and every later read sees the same instance.
        /// </summary>
        private NSArray availableApplicationPasswordModes = null;
        private NSArray availableApplicationTemplates = null;

        public DataSourceSettingsApplicationSecurityTabViewController(ConnectionEngine engine)
        : base(engine)
        { }

        [Export("availableApplicationPasswordModes")]
        private NSArray AvailableApplicationPasswordModes
        {
            get
            {
                // Built once; later reads, including each pass of the
                // SelectedApplicationPasswordMode getter loop, reuse the cached array.
                if (availableApplicationPasswordModes == null)
                {
                    // Each item is read back as an EnumValueModel whose Value casts to
                    // ApplicationPasswordMode, which is the shape the
                    // SelectedApplicationPasswordMode getter depends on.
                    availableApplicationPasswordModes = UIHelper.GetEnumValues<ApplicationPasswordMode>([ApplicationPasswordMode.WindowsHello], null);
                }

                return availableApplicationPasswordModes;
            }
        }

        [Export("availableApplicationTemplates")]
        private NSArray AvailableApplicationTemplates
        {
            get
            {
                if (availableApplicationTemplates == null)
                {
                    var passwordConfigTemplates = DataSourceSettingsModel.DataSourceSettings.PasswordConfigurationTemplates;

                    // A null or empty template list yields an empty array rather than null, so the
                    // popup binding receives an empty content list.
                    if (ArrayUtils.IsNullOrEmpty(passwordConfigTemplates))
                    {
                        availableApplicationTemplates = new NSArray();
                    }
                    else
                    {
                        // Each PasswordConfiguration is wrapped in an NSObject subclass, so the
                        // popup's contentValues path availableApplicationTemplates.name can
                        // resolve through the wrapper's exported name property.
                        var passwordConfigurationModels = new List<PasswordConfigurationModel> { };

                        foreach (var configurationModel in passwordConfigTemplates)
                        {
                            passwordConfigurationModels.Add(new PasswordConfigurationModel(configurationModel));
                        }

                        // Templates keep the order of
                        // DataSourceSettings.PasswordConfigurationTemplates; for example, two
                        // templates give a popup listing two names in that same order.
                        availableApplicationTemplates = NSArray.FromObjects([.. passwordConfigurationModels]);
                    }
                }

                return availableApplicationTemplates;
            }
        }

        [Export("canAutomaticallyReconnect")]
        private bool CanAutomaticallyReconnect
        {
            // The setter brackets the assignment with WillChangeValue and DidChangeValue because a
            // plain field raises no change notice; without them the enabled binding on the
            // reconnect checkbox would not refresh.
            get => this.canAutomaticallyReconnect; set
            {
                this.WillChangeValue("canAutomaticallyReconnect");
                this.canAutomaticallyReconnect = value; this.DidChangeValue("canAutomaticallyReconnect");
            }
        }

        /// <summary>
        /// The getter returns the offered entry that matches the mode chosen in LoadView, so the
        /// popup binding can both store a selection and read back the initial mode.
        /// </summary>
        [Export("selectedApplicationPasswordMode")]
        private EnumValueModel SelectedApplicationPasswordMode
        {
            get
            {
                // Linear search over the offered entries for the one whose Value matches the
                // stored mode; if no entry matches, the getter returns null.
                for (nuint i = 0; i < AvailableApplicationPasswordModes.Count; i++)
                {
                    var model = AvailableApplicationPasswordModes.GetItem<EnumValueModel>(i);
                    if (model != null && (ApplicationPasswordMode)model.Value == this.selectedApplicationPasswordMode)
                    {
                        return model;
                    }
                }

                return null;
            }
            set
            {
                this.WillChangeValue("selectedApplicationPasswordMode");

                // A null selection, or a Value outside the enum, falls back to Disabled, so
                // OnBeforeOKClick then clears all three force flags.
                if (value == null || !Enum.IsDefined(typeof(ApplicationPasswordMode), value.Value))
                {
                    this.selectedApplicationPasswordMode = ApplicationPasswordMode.Disabled;
                }
                else
                {
                    this.selectedApplicationPasswordMode = (ApplicationPasswordMode)value.Value;
                }

                this.DidChangeValue("selectedApplicationPasswordMode");
            }
        }

        [Export("showIdleTime")]
        private Boolean ShowIdleTime { get => this.showIdleTime; set { this.WillChangeValue("showIdleTime"); this.showIdleTime = value; this.DidChangeValue("showIdleTime"); } }

        public override void LoadView()
        {
            base.LoadView();

            // The grid is named after the Objective-C class name, and the single Security box
            // created here holds every row below.
            UIGrid view = new UIGrid(this.Class.Name);
            UIBox box = view.CreateBox(UIResources.lblSecurity);

            // Application password templates
            UIPopUpButtonCell applicationPasswordTemplateButton = new UIPopUpButtonCell(200);
            // The selection is stored under the key self.selectedApplicationTemplate;
            // OnBeforeOKClick reads SelectedApplicationTemplate to get the configuration ID.
            applicationPasswordTemplateButton.NativeButton.Bind("content", this, "self.availableApplicationTemplates", null);
            applicationPasswordTemplateButton.NativeButton.Bind("contentValues", this, $"self.availableApplicationTemplates.name", null);
            applicationPasswordTemplateButton.NativeButton.Bind("selectedObject", this, "self.selectedApplicationTemplate", null);

            UILabelCell applicationPasswordTemplateLabel = new UILabelCell(UIResources.lblApplicationPasswordTemplate, 200, true);
            box.CreateStandardRow([applicationPasswordTemplateLabel, applicationPasswordTemplateButton]);


            // Forced application password mode
            if (DataSourceSettingsModel.ForceApplicationPasswordWindows || DataSourceSettingsModel.ForceApplicationPasswordWindowsHello)
            {
                // Both the Windows and the WindowsHello force flags collapse to Windows here;
                // OnBeforeOKClick checks ForceApplicationPasswordWindowsHello to restore the
                // difference. Because the flags are tested in this order, Local set together with
                // either Windows flag still shows Windows.
                this.selectedApplicationPasswordMode = ApplicationPasswordMode.Windows;
            }
            else if (DataSourceSettingsModel.ForceApplicationPasswordLocal)
            {
                this.selectedApplicationPasswordMode = ApplicationPasswordMode.Local;
            }
            else
            {
                // When none of the three force flags is set, the popup starts on Disabled.
                this.selectedApplicationPasswordMode = ApplicationPasswordMode.Disabled;
            }

            // The field is assigned above, before these bindings are made, because the direct
            // assignment sends no change notice and the popup picks up its value only when it is
            // bound.
            UIPopUpButtonCell forceApplicationPasswordModeButton = new UIPopUpButtonCell(200);
            forceApplicationPasswordModeButton.NativeButton.Bind("content", this, "self.availableApplicationPasswordModes", null);
            forceApplicationPasswordModeButton.NativeButton.Bind("contentValues", this, $"self.availableApplicationPasswordModes.text", null);
            forceApplicationPasswordModeButton.NativeButton.Bind("selectedObject", this, "self.selectedApplicationPasswordMode", null);

            UILabelCell forceApplicationPasswordMode = new UILabelCell(UIResources.lblForceApplicationSecurityMode, 200, true);
            box.CreateStandardRow([forceApplicationPasswordMode, forceApplicationPasswordModeButton]);

            // Forced two factor password mode
            box.CreateStandardRow([new UISpaceCell()]);

            UIPopUpButtonCell forceApplicationTwoFactorModeButton = new UIPopUpButtonCell(200);
            // The two-factor popup and the checkboxes below bind straight into the settings model,
            // so their values are stored by the model itself, not by OnBeforeOKClick.
            forceApplicationTwoFactorModeButton.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableApplicationTwoFactorModes", null);
            forceApplicationTwoFactorModeButton.NativeButton.Bind("contentValues", this, $"self.dataSourceSettingsModel.availableApplicationTwoFactorModes.text", null);
            forceApplicationTwoFactorModeButton.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.selectedApplicationTwoFactorMode", null);

            UILabelCell forceApplicationTwoFactorMode = new UILabelCell(UIResources.lblForceApplicationTwoFactorAuthenticationMode, 200, true);
            box.CreateStandardRow([forceApplicationTwoFactorMode, forceApplicationTwoFactorModeButton]);

            UICheckBoxCell forceTwoFactorAuthenticationModeCheckBox = new UICheckBoxCell(UIResources.lblForceApplicationTwoFactorAuthenticationMode);
            forceTwoFactorAuthenticationModeCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.forceApplicationGoogleAuthentification", null);
            box.CreateCheckboxRow([forceTwoFactorAuthenticationModeCheckBox]);

            UICheckBoxCell forceApplicationPasswordDuoCheckBox = new UICheckBoxCell(UIResources.lblForceApplicationPasswordDuo);
            forceApplicationPasswordDuoCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.forceApplicationDuoAuthentification", null);
            box.CreateCheckboxRow([forceApplicationPasswordDuoCheckBox]);


            // Offline settings
            UICheckBoxCell forceOfflineCheckBox = new UICheckBoxCell(UIResources.lblForceOfflineModeEnhancedSecurity);
            forceOfflineCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.forceOfflineModeEnhancedSecurity", null);
            box.CreateCheckboxRow([forceOfflineCheckBox]);

            UICheckBoxCell forcePromptForOfflineAccessCheckBox = new UICheckBoxCell(UIResources.lblForcePromptForOfflineAccess);
            forcePromptForOfflineAccessCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.forcePromptForOfflineAccess", null);
            // The prompt checkbox is editable only while forceOfflineModeEnhancedSecurity is true;
            // disabling it does not change its bound value.
            forcePromptForOfflineAccessCheckBox.NativeButton.Bind("enabled", this, "self.dataSourceSettingsModel.forceOfflineModeEnhancedSecurity", null);
            box.CreateCheckboxRow([forcePromptForOfflineAccessCheckBox]);

            UICheckBoxCell forceDpapiLocalFilesCheckBox = new UICheckBoxCell(UIResources.lblForceDpapiLocalFiles);
            forceDpapiLocalFilesCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.forceDpapiLocalFiles", null);
            box.CreateCheckboxRow([forceDpapiLocalFilesCheckBox]);


            // Lock Options
            UILabelCell lockCriteriaCheckBoxTitleLabel = new UILabelCell(UIResources.lblDisconnectDataSource, true);
            lockCriteriaCheckBoxTitleLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            box.CreateStandardRow([lockCriteriaCheckBoxTitleLabel]);

            // Lock triggers are laid out two per row; each of the six keys bound in these rows is
            // also observed at the end of LoadView.
            UICheckBoxCell checkBoxOnMinimizeCheckBox = new UICheckBoxCell(UIResources.lblOnMinimize, 200);
            checkBoxOnMinimizeCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnMinimize", null);

            UICheckBoxCell checkBoxOnIdleCheckBox = new UICheckBoxCell(UIResources.lblOnIdle, 200);
            checkBoxOnIdleCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnIdle", null);
            box.CreateCheckboxRow([checkBoxOnMinimizeCheckBox, checkBoxOnIdleCheckBox]);

            UICheckBoxCell checkBoxOnWindowsLockCheckBox = new UICheckBoxCell(UIResources.lblOnWindowsLock, 200);
            checkBoxOnWindowsLockCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnWindowsLockBool", null);

            UICheckBoxCell checkBoxOnStandbylCheckBox = new UICheckBoxCell(UIResources.lblOnStandby, 200);
            checkBoxOnStandbylCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnStandbyBool", null);
            box.CreateCheckboxRow([checkBoxOnWindowsLockCheckBox, checkBoxOnStandbylCheckBox]);

            UICheckBoxCell checkBoxOnGoOfflinelCheckBox = new UICheckBoxCell(UIResources.lblOnGoOffline, 200);
            checkBoxOnGoOfflinelCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnGoOfflineBool", null);

            UICheckBoxCell checkBoxOnCloselCheckBox = new UICheckBoxCell(UIResources.lblOnClose, 200);
            checkBoxOnCloselCheckBox.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.autoLockOnClose", null);
            box.CreateCheckboxRow([checkBoxOnGoOfflinelCheckBox, checkBoxOnCloselCheckBox]);

            // The field and the stepper share the key autoLockTimeOut, so changing either one
            // updates the other through the model; both take the same 0 and 60000 arguments.
            UINumFieldCell idleTimeNumField = new UINumFieldCell(50, 0, 60000);
            idleTimeNumField.NativeTextField.Bind("value", this, $"self.dataSourceSettingsModel.autoLockTimeOut", null);
            // With the negate transformer, hidden is the inverse of showIdleTime, so the field,
            // the stepper and the minutes label appear only while lock on idle is checked.
            idleTimeNumField.NativeTextField.Bind("hidden", this, $"self.showIdleTime",
                    new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIStepperCell idleTimeStepperCell = new UIStepperCell(0, 60000);
            idleTimeStepperCell.NativeStepper.Bind("value", this, $"self.dataSourceSettingsModel.autoLockTimeOut", null);
            idleTimeStepperCell.NativeStepper.Bind("hidden", this, $"self.showIdleTime",
                  new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UILabelCell idleMinTimeLabel = new UILabelCell(UIResources.lblMinutes, false);
            idleMinTimeLabel.NativeLabel.Bind("hidden", this, $"self.showIdleTime",
                 new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            idleMinTimeLabel.NativeLabel.Alignment = NSTextAlignment.Left;

            box.CreateStandardRow([idleTimeNumField, idleTimeStepperCell, idleMinTimeLabel]);

            box.CreateStandardRow([new UISpaceCell()]);
            UICheckBoxCell goOfflineIfAvailableCheckbox = new UICheckBoxCell(UIResources.lblGoOfflineIfAvailable);
            goOfflineIfAvailableCheckbox.NativeButton.Bind("value", this, $"self.dataSourceSettingsModel.autoLockGoOfflineIfAvailable", null);
            box.CreateCheckboxRow([goOfflineIfAvailableCheckbox]);

            UICheckBoxCell automaticallyReconnectOnActivityCheckBox = new UICheckBoxCell(UIResources.lblAutomaticallyReconnectOnActivity);
            automaticallyReconnectOnActivityCheckBox.NativeButton.Bind("value", this, $"self.dataSourceSettingsModel.autoLockAutomaticallyReconnectOnActivity", null);
            // Enabled follows canAutomaticallyReconnect, which OndisconnectActionChanged sets; for
            // example, with all six lock triggers unchecked this box is greyed out.
            automaticallyReconnectOnActivityCheckBox.NativeButton.Bind("enabled", this, $"self.canAutomaticallyReconnect", null);
            box.CreateCheckboxRow([automaticallyReconnectOnActivityCheckBox]);

            // Handle settings
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnMinimize", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnIdle", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnWindowsLockBool", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnStandbyBool", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnGoOfflineBool", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.autoLockOnClose", NSKeyValueObservingOptions.Initial, OndisconnectActionChanged);

            // The grid is attached to this controller's view only after every row and observer
            // exists.
            view.EmbedUnder(this.View);
        }

        public override bool OnBeforeOKClick()
        {
            // If the base check fails, nothing is written: neither the template nor the force
            // flags.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // When no template is selected, an empty string is stored as the template ID.
            DataSourceSettingsModel.ApplicationPasswordTemplate = SelectedApplicationTemplate?.configuration.ID ?? String.Empty;

            // Exactly one force flag can be true at a time, and Disabled clears all three. The
            // popup never offers WindowsHello, so a forced WindowsHello shown as Windows is kept
            // while Windows stays selected.
            bool keepWindowsHello = this.selectedApplicationPasswordMode == ApplicationPasswordMode.Windows && DataSourceSettingsModel.ForceApplicationPasswordWindowsHello;
            // Example: Windows selected while the model's WindowsHello flag is on gives Windows
            // false, WindowsHello true and Local false. Windows selected with that flag off gives
            // Windows true and the other two false. Local selected gives only Local true.
            DataSourceSettingsModel.ForceApplicationPasswordWindows = this.selectedApplicationPasswordMode == ApplicationPasswordMode.Windows && !keepWindowsHello;
            DataSourceSettingsModel.ForceApplicationPasswordWindowsHello = this.selectedApplicationPasswordMode == ApplicationPasswordMode.WindowsHello || keepWindowsHello;
            DataSourceSettingsModel.ForceApplicationPasswordLocal = this.selectedApplicationPasswordMode == ApplicationPasswordMode.Local;

            return true;
        }

        private void OndisconnectActionChanged()
        {
            // True when at least one of the six lock triggers is on, so the reconnect option is
            // editable only when a lock can happen.
            this.CanAutomaticallyReconnect = DataSourceSettingsModel.AutoLockOnMinimize
                || DataSourceSettingsModel.AutoLockOnWindowsLockBool
                || DataSourceSettingsModel.AutoLockOnGoOfflineBool
                || DataSourceSettingsModel.AutoLockOnIdle
                || DataSourceSettingsModel.AutoLockOnStandbyBool
                || DataSourceSettingsModel.AutoLockOnClose;

            // Only the idle trigger shows the timeout controls; for example, minimize alone
            // enables reconnect but keeps the timeout hidden.
            this.ShowIdleTime = DataSourceSettingsModel.AutoLockOnIdle;
        }

        /// <summary>
        /// Wraps a PasswordConfiguration so it can sit in an NSArray and answer the name key path,
        /// while the configuration itself stays reachable so its ID can be read.
        /// </summary>
        private class PasswordConfigurationModel : NSObject
        {
            public PasswordConfigurationModel(PasswordConfiguration configuration)
            {
                this.configuration = configuration;
            }

            public PasswordConfiguration configuration { get; }

            [Export("name")]
            private string Name => configuration.Name;
        }
    }
}
