/*
 * Builds the general application page: the constructor fills the multiple-connections and urgency
 * combo boxes with localized values, preselects the current options and sets the notification
 * delay widgets, and Save reads the widgets back into the options. The multiple-connections option
 * is a plain boolean, shown through the DefaultBoolean values True and False. The system-default
 * checkbox controls whether the delay spin button can be edited.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Helpers;
using Gtk;
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq.Expressions;

namespace Client.Views.Preferences.GeneralPreferences{
    public class ApplicationGeneralPreferencesView : BasePreferencesView, ISettingPage {
        /// <summary>
        /// Index of the store column that holds the enum value Save reads back.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly ComboBox cbAllowMultipleConnections;
        [Builder.Object] private readonly ComboBox cbNotificationUrgency;
        [Builder.Object] private readonly ListStore storeAllowMultipleConnections;
        [Builder.Object] private readonly SpinButton sbCloseNotificationDelay;
        [Builder.Object] private readonly CheckButton chkSystemDefault;

        public ApplicationGeneralPreferencesView() : this(BuilderHelper.CreateBuilder()) { }

        private ApplicationGeneralPreferencesView(Gtk.Builder builder):base(builder.GetRawOwnedObject(nameof(ApplicationGeneralPreferencesView))) {

            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "applicationGeneralGeneral";
            Title = UIResources.lblApplication;

            // The stored boolean is mapped to DefaultBoolean.True or DefaultBoolean.False to pick
            // the preselected row.
            cbAllowMultipleConnections.PopulateLocalized(allowMultipleConnections => allowMultipleConnections == (OptionManager.Options.AllowMultipleConnectionPerSession ? DefaultBoolean.True : DefaultBoolean.False), new[] { DefaultBoolean.Default });
            chkSystemDefault.Active = OptionManager.Options.NotificationDelayUseSystemDefault;
            sbCloseNotificationDelay.Value = OptionManager.Options.NotificationDelay;
            cbNotificationUrgency.PopulateLocalized<NotificationUrgency>(
                (levelUrgency) => levelUrgency == OptionManager.Options.NotificationUrgency);
        }

        public bool Save() {

            // With no active row the stored option keeps its value.
            if (cbAllowMultipleConnections.GetActiveIter(out TreeIter iter)) {
                // Reading from storeAllowMultipleConnections assumes it is the combo's model; only
                // True maps to true, so any other value saves false.
                OptionManager.Options.AllowMultipleConnectionPerSession = (DefaultBoolean) storeAllowMultipleConnections.GetValue(iter, COMBOBOX_COLUMN_VALUE) == DefaultBoolean.True;
            }

            OptionManager.Options.NotificationDelay = sbCloseNotificationDelay.ValueAsInt;
            OptionManager.Options.NotificationDelayUseSystemDefault = chkSystemDefault.Active;
            // Reads the urgency from the selected row of the urgency combo.
            OptionManager.Options.NotificationUrgency = cbNotificationUrgency.GetSelectedValue<NotificationUrgency>();
            return true;
        }

        private void OnNotificationSystemDefaultToggle(object sender, EventArgs args) {
            // The delay can be edited only while the system default is not in use.
            sbCloseNotificationDelay.Sensitive = !chkSystemDefault.Active;
        }
    }
}
