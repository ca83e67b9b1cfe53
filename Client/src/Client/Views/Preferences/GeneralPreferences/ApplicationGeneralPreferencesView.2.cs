/*
 * A preferences page for connection, notification delay and notification urgency options. The
 * constructor fills two combos through WidgetUtils, preselecting the current option values, and
 * loads the check and spin buttons. Save reads the active rows back into OptionManager.Options.
 * The toggle handler keeps the delay spin button usable only while the system default is off.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ApplicationGeneralPreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Index of the list-store column that Save reads back as the DefaultBoolean value of the
        /// active row.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly ComboBox cbAllowMultipleConnections;

        [Builder.Object] private readonly ComboBox cbNotificationUrgency;

        [Builder.Object] private readonly ListStore storeAllowMultipleConnections;

        [Builder.Object] private readonly SpinButton sbCloseNotificationDelay;

        [Builder.Object] private readonly CheckButton chkSystemDefault;

        public ApplicationGeneralPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ApplicationGeneralPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("ApplicationGeneralPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name  = "applicationGeneralGeneral";
            Title = UIResources.lblApplication;
            
            // The bool option is mapped to DefaultBoolean.True or DefaultBoolean.False to find the
            // preselected row. DefaultBoolean.Default is passed in the third argument, so the
            // choices match a plain bool.
            WidgetUtils.PopulateLocalized(cbAllowMultipleConnections, obj => obj == (OptionManager.Options.AllowMultipleConnectionPerSession ? DefaultBoolean.True : DefaultBoolean.False ), new[] { DefaultBoolean.Default });    


            chkSystemDefault.Active = OptionManager.Options.NotificationDelayUseSystemDefault;
            // The delay is loaded even when the system default is on, so unchecking the box later
            // shows the saved number.
            sbCloseNotificationDelay.Value = OptionManager.Options.NotificationDelay;

            WidgetUtils.PopulateLocalized<NotificationUrgency>(cbNotificationUrgency, obj => obj == OptionManager.Options.NotificationUrgency);
        }

        public bool Save()
        {
            // With no active row, the option keeps its previous value instead of being set to
            // false.
            if (cbAllowMultipleConnections.GetActiveIter(out var allowMultiple))
            {
                // Only a row whose value column holds DefaultBoolean.True yields true; any other
                // value yields false.
                OptionManager.Options.AllowMultipleConnectionPerSession = (DefaultBoolean)storeAllowMultipleConnections.GetValue(allowMultiple, COMBOBOX_COLUMN_VALUE) == DefaultBoolean.True;
            }
            OptionManager.Options.NotificationDelay = sbCloseNotificationDelay.ValueAsInt;
            OptionManager.Options.NotificationDelayUseSystemDefault = chkSystemDefault.Active;

            OptionManager.Options.NotificationUrgency = WidgetUtils.GetSelectedValue<NotificationUrgency>(cbNotificationUrgency);

            return true;
        }

        private void OnNotificationSystemDefaultToggle(object sender, EventArgs args)
        {
            // Unchecking the box makes the spin button editable; checking it greys the spin button
            // out but keeps its value for Save.
            this.sbCloseNotificationDelay.Sensitive = !chkSystemDefault.Active;
        }
    }
}
