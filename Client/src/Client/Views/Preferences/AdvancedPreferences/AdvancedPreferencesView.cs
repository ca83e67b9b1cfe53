/*
 * Saves the advanced application preferences from this page's widgets into the global
 * OptionManager.Options. Save copies each checkbox's state, the enum value in each combo box's
 * active row and the debug level into the options, then returns true. OnButFlags lets the user
 * edit the debug level in a separate dialog. The result goes only into the spin button and reaches
 * the options on the next Save.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences.AdvancedPreferences
{
    public partial class AdvancedPreferencesView : BasePreferencesView, Interfaces.ISettingPage, IEngine
    {
        [UI] readonly ComboBox cbLogTypes = null;

        [UI] readonly ComboBox cbOfflineEngine = null;

        [UI] readonly CheckButton chkAllowMultipleInstances = null;

        [UI] readonly CheckButton chkAutoCloseTabOnDisconnect = null;

        [UI] readonly CheckButton chkDisableLogoffConfirmationMessage = null;

        [UI] readonly CheckButton chkEmbedDatasourceWebInterface = null;

        [UI] readonly CheckButton chkEnableSessionLogging = null;

        [UI] readonly CheckButton chkUseLegacyOnlineDriveApi = null;

        [UI] readonly CheckButton chkUseSecretServerLegacyInterface = null;

        [UI] readonly CheckButton chkPromptOnboardingOnStartUp = null;

        [UI] readonly CheckButton chkWebBrowserHardwareAcceleration = null;

        [UI] readonly CheckButton chkDisableTelemetry = null;

        /// <summary>
        /// Integer debug level; OnButFlags passes it to DebugLevelWindow and writes the dialog's
        /// result back here.
        /// </summary>
        [UI] readonly SpinButton sbDebugLevel = null;

        public AdvancedPreferencesView() : this(BuilderHelper.CreateBuilder()) { }

        public bool Save()
        {
            OptionManager.Options.AllowMultiInstance = this.chkAllowMultipleInstances.Active;
            OptionManager.Options.EnableSessionLogging = this.chkEnableSessionLogging.Active;
            OptionManager.Options.AutoCloseTabOnDisconnect = this.chkAutoCloseTabOnDisconnect.Active;
            OptionManager.Options.PromptOnboardingOnStartUp = this.chkPromptOnboardingOnStartUp.Active;
            OptionManager.Options.EmbedDatasourceWebInterface = this.chkEmbedDatasourceWebInterface.Active;
            OptionManager.Options.WebViewHardwareAcceleration = this.chkWebBrowserHardwareAcceleration.Active;
            OptionManager.Options.LegacyOnlineDriveApi = this.chkUseLegacyOnlineDriveApi.Active;
            OptionManager.Options.DisableSendingAnalytics = this.chkDisableTelemetry.Active;
            
            // Combo rows hold the enum value in column 1; with no active row, the stored option
            // keeps its previous value.
            if (this.cbLogTypes.GetActiveIter(out var currentLogTypeIter))
            {
                var currentLogType = this.cbLogTypes.Model.GetValue(currentLogTypeIter, 1);
                OptionManager.Options.LocalLogRecord = (LocalLogRecordType)currentLogType;
            }

            if (this.cbOfflineEngine.GetActiveIter(out var currentOfflineEngineIter))
            {
                var currentClien = this.cbOfflineEngine.Model.GetValue(currentOfflineEngineIter, 1);
                OptionManager.Options.OfflineEngineType = (OfflineEngineType)currentClien;
            }

            OptionManager.Options.DebugLevel = this.sbDebugLevel.ValueAsInt;

            // Always returns true; this method rejects no value.
            return true;
        }

        void OnButFlags(object sender, EventArgs args)
        {
            // The dialog starts at the spin button's current level, cast to the DebugLevel enum.
            var debugLevelWindow = new Windows.DebugLevelWindow() { DebugLevel = (DebugLevel)this.sbDebugLevel.ValueAsInt };

            try
            {
                // Any response other than OK, including closing the dialog, leaves the spin button
                // unchanged.
                if (debugLevelWindow.Run() != (int)ResponseType.Ok)
                    return;

                this.sbDebugLevel.Value = (int)debugLevelWindow.DebugLevel;
            }
            finally
            {
                // Runs in finally, so the dialog is disposed on the early return as well as after
                // OK.
                debugLevelWindow.Dispose();
            }
        }
    }
}
