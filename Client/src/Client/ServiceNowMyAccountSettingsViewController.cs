/*
 * Edits the ticketing service account settings (user name, password, filter mode and
 * assigned-to-me flag) through AppKit controls bound by key-value coding to exported private
 * properties. AddAccountSpecificRowsToBox builds one row per setting and binds each control to a
 * key path. The property setters wrap each change in will/did change notifications so the bound
 * controls refresh. The Load, Save and Clear overrides copy values between a
 * DataSourceUserSettings object and the backing fields. The filter is held as an enum and matched
 * against the EnumValueModel entries of a cached list that the pop-up shows.
 */
using System;
using System.Collections.Generic;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using AppKit;
using ObjCRuntime;
using BusinessResources = Daldevel.RemoteDesktopManager.Properties.BusinessResources;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client
{
    /// <summary>
    /// Account settings page for the ticketing service: credentials, a ticket filter mode and an
    /// assigned-to-me flag.
    /// </summary>
    public class ServiceNowMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Backing fields for the exported properties; the bindings read and write them only
        /// through those properties.
        /// </summary>
        private bool assignedToMe;
        private NSArray availableTicketingServiceFilterModes;
        private string password;
        private string username;
        /// <summary>
        /// Starts as Default so the pop-up has a valid selection before LoadSettings runs.
        /// </summary>
        private TicketingServiceFilterModes selectedFilterMode = TicketingServiceFilterModes.Default;

        public ServiceNowMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ServiceNowMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ServiceNowMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.ServiceNow;

        /// <summary>
        /// The export name is the key that the check box binding resolves through
        /// "self.assignedToMe", so renaming one without the other breaks the binding.
        /// </summary>
        [Export("assignedToMe")]
        private bool AssignedToMe
        {
            get => assignedToMe;
            set
            {
                // Bracketing the assignment in will/did change notifications is what lets a bound
                // control see a value set in code, for example by LoadSettings.
                WillChangeValue("assignedToMe");
                assignedToMe = value;
                DidChangeValue("assignedToMe");
            }
        }

        /// <summary>
        /// Built once and cached, so the Default label shows the data source filter mode as it was
        /// on first read and does not follow later changes.
        /// </summary>
        [Export("availableTicketingServiceFilterModes")]
        private NSArray AvailableTicketingServiceFilterModes
        {
            get
            {
                if (availableTicketingServiceFilterModes == null)
                {
                    // The dictionary replaces only the Default entry's label: if the data source
                    // mode reads as X, that entry shows "Default (X)" and the other entries keep
                    // their standard text.
                    availableTicketingServiceFilterModes = UIHelper.GetEnumValues<TicketingServiceFilterModes>(
                        new Dictionary<TicketingServiceFilterModes, string>
                        {
                            {
                                TicketingServiceFilterModes.Default,
                                $"{BusinessResources.DefaultBoolean_Default} ({LocalizationManager.GetEnumText(Engine.DataSourceSettings.TicketingServiceFilterMode)})"
                            }
                        });
                }
                return availableTicketingServiceFilterModes;
            }
        }

        /// <summary>
        /// The password field binds to this key as "password", without the "self." prefix that the
        /// other bindings use; both resolve to this property.
        /// </summary>
        [Export("password")]
        private string Password
        {
            get => password;
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// The pop-up sets the selection; reading it back returns the matching entry from the
        /// available modes.
        /// </summary>
        [Export("ticketingServiceFilterModes")]
        private EnumValueModel TicketingServiceFilterModesValue
        {
            get
            {
                // Scans the cached list for the entry whose integer value equals the stored enum,
                // so the pop-up gets back the same instance it was given as content.
                for (nuint i = 0; i < AvailableTicketingServiceFilterModes.Count; i++)
                {
                    var item = AvailableTicketingServiceFilterModes.GetItem<EnumValueModel>(i);
                    // Convert.ToInt32 turns the entry's value into an int so it can be compared
                    // with the enum's underlying number.
                    if (item != null && Convert.ToInt32(item.Value) == (int) selectedFilterMode)
                        return item;
                }
                // Null is returned when no entry has the stored number, which leaves the pop-up
                // with nothing selected.
                return null;
            }
            set
            {
                WillChangeValue("ticketingServiceFilterModes");

                // A null selection or an undefined enum number falls back to Default instead of
                // storing a value outside the enum.
                if (value == null || !Enum.IsDefined(typeof(TicketingServiceFilterModes), value.Value))
                    selectedFilterMode = TicketingServiceFilterModes.Default;
                else
                    selectedFilterMode = (TicketingServiceFilterModes) value.Value;

                DidChangeValue("ticketingServiceFilterModes");
            }
        }

        [Export("username")]
        private string Username
        {
            get => username;
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // With ContinuouslyUpdatesValue on, each keystroke reaches the property, so Username
            // and Password are current even if the field never ends editing.
            var bindingOptions = new BindingOptions {ContinuouslyUpdatesValue = true};

            var txtUsername = new UITextFieldCell(300.0f);
            txtUsername.NativeTextField.Bind("value", this, "self.username", bindingOptions);
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150.0f), txtUsername);

            var txtPassword = new UIPasswordViewCell(Engine, 300.0f);
            txtPassword.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
            // Turning ShowOptionButton off leaves the password cell as a bare field.
            txtPassword.NativePasswordView.ShowOptionButton = false;
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150.0f), txtPassword);

            var popFilterModes = new UIPopUpButtonCell();
            // The content binding supplies the EnumValueModel objects that make up the menu.
            popFilterModes.NativeButton.Bind("content", this, "self.availableTicketingServiceFilterModes", null);
            // The contentValues binding reads each entry's text key for the menu titles, so the
            // order matches the content array.
            popFilterModes.NativeButton.Bind("contentValues", this, "self.availableTicketingServiceFilterModes.text", null);
            // The selectedObject binding reads and writes TicketingServiceFilterModesValue. It can
            // select an item only because the getter returns an instance from the same cached
            // array.
            popFilterModes.NativeButton.Bind("selectedObject", this, "self.ticketingServiceFilterModes", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblFilter, 150.0f), popFilterModes);
            
            var chkAssignedToMe = new UICheckBoxCell(UIResources.lblAssignedToMe);
            chkAssignedToMe.NativeButton.Bind("value", this, "self.assignedToMe", null);
            
            // A 150-wide spacer takes the place of a label, so the check box lines up under the
            // 150-wide label column of the rows above.
            box.CreateStandardRow(new UISpaceCell(150.0f), chkAssignedToMe);
        }

        /// <summary>
        /// Clears the on-screen values the way ClearSettings clears the stored ones.
        /// </summary>
        protected override void ClearFields()
        {
            // Username, Password and AssignedToMe go through their setters and raise
            // notifications. The filter is written to its field directly.
            Username = string.Empty;
            Password = string.Empty;
            selectedFilterMode = TicketingServiceFilterModes.Default;
            AssignedToMe = true;
        }

        /// <summary>
        /// Clearing turns assigned-to-me on, not off, and resets the filter to Default.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.ServiceNowUsername = string.Empty;
            userSettings.ServiceNowPassword = string.Empty;
            userSettings.ServiceNowFilterMode = TicketingServiceFilterModes.Default;
            userSettings.ServiceNowAssignedToMe = true;
        }

        /// <summary>
        /// Sets the filter field directly, skipping the change notifications, so the pop-up is not
        /// told about the loaded value.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            Username = userSettings.ServiceNowUsername;
            Password = userSettings.ServiceNowPassword;
            selectedFilterMode = userSettings.ServiceNowFilterMode;
            AssignedToMe = userSettings.ServiceNowAssignedToMe;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            // The save location is read from DataSourceManager.UserSettings rather than from a
            // settings object passed in, which the Load and Save overrides use.
            return DataSourceManager.UserSettings.ServiceNowSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.ServiceNowUsername = Username;
            userSettings.ServiceNowPassword = Password;
            // Default is stored as Default and is not resolved to the data source mode that its
            // label shows.
            userSettings.ServiceNowFilterMode = selectedFilterMode;
            userSettings.ServiceNowAssignedToMe = AssignedToMe;
        }

        protected override void SaveSettingsGeneral()
        {
            // Writes the inherited saveLocation back to the same setting that LoadSettingsGeneral
            // reads.
            DataSourceManager.UserSettings.ServiceNowSaveLocation = saveLocation;
        }
    }
}
