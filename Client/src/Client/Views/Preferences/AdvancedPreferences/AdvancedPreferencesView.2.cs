/*
 * Shows the advanced application preferences page. The constructor copies values from
 * OptionManager.Options into checkboxes, two enum combo boxes and a debug-level spin button. Save
 * copies them back into the same option object. A flags dialog offers another way to edit the
 * debug level, and it changes only the spin button until Save runs.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;

using Daldevel.RemoteDesktopManager.Properties;
namespace Client.Views.Preferences.AdvancedPreferences;

public class AdvancedPreferencesView : BasePreferencesView, ISettingPage
{
    [UI] private readonly ComboBox cbLogTypes = null;
    [UI] private readonly ComboBox cbOfflineEngine = null;
    [UI] private readonly CheckButton chkAllowMultipleInstances = null;
    [UI] private readonly CheckButton chkAutoCloseTabOnDisconnect = null;
    [UI] private readonly CheckButton chkDisableLogoffConfirmationMessage = null;
    [UI] private readonly CheckButton chkEmbedDatasourceWebInterface = null;
    [UI] private readonly CheckButton chkEnableSessionLogging = null;
    [UI] private readonly CheckButton chkUseLegacyOnlineDriveApi = null;
    [UI] private readonly CheckButton chkUseSecretServerLegacyInterface = null;
    [UI] private readonly CheckButton chkPromptOnboardingOnStartUp = null;
    [UI] private readonly CheckButton chkWebBrowserHardwareAcceleration = null;
    [UI] private readonly SpinButton sbDebugLevel = null;
    
    public AdvancedPreferencesView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private AdvancedPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedPreferencesView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        // The page name and title identify this page to the preferences container that hosts it.
        this.Name = "advancedPreferences";
        base.Title = UIResources.lblAdvanced;

        this.chkAllowMultipleInstances.Active = OptionManager.Options.AllowMultiInstance;
        this.chkEnableSessionLogging.Active = OptionManager.Options.EnableSessionLogging;
        this.chkAutoCloseTabOnDisconnect.Active = OptionManager.Options.AutoCloseTabOnDisconnect;
        this.chkPromptOnboardingOnStartUp.Active = OptionManager.Options.PromptOnboardingOnStartUp;
        this.chkEmbedDatasourceWebInterface.Active = OptionManager.Options.EmbedDatasourceWebInterface;
        this.chkWebBrowserHardwareAcceleration.Active = OptionManager.Options.WebViewHardwareAcceleration;
        this.chkUseLegacyOnlineDriveApi.Active = OptionManager.Options.LegacyOnlineDriveApi;
        // Each combo box is filled with localized enum entries, and the predicate picks the entry
        // that matches the stored option as the initial selection.
        WidgetUtils.PopulateLocalized<LocalLogRecordType>(this.cbLogTypes, value => value == OptionManager.Options.LocalLogRecord);
        WidgetUtils.PopulateLocalized(this.cbOfflineEngine, value => value == OptionManager.Options.OfflineEngineType, [OfflineEngineType.Vault]);
        
        // Relabels only the Default engine entry as the default label followed by the SQLite name,
        // so that choice shows which engine it resolves to.
        WidgetUtils.SetItemText<OfflineEngineType>(
            this.cbOfflineEngine,
            value => value == OfflineEngineType.Default,
            $"{UIResources.lblDefault} - {LocalizationManager.GetEnumText(OfflineEngineType.SQLite)}");
        
        // The debug level is stored as an enum and shown as its integer value in the spin button.
        this.sbDebugLevel.Value = (int)OptionManager.Options.DebugLevel;
    }

    /// <summary>
    /// Writes every control back to OptionManager.Options. It always returns true, so this page
    /// never blocks the save.
    /// </summary>
    public bool Save()
    {
        OptionManager.Options.AllowMultiInstance = this.chkAllowMultipleInstances.Active;
        OptionManager.Options.EnableSessionLogging = this.chkEnableSessionLogging.Active;
        OptionManager.Options.AutoCloseTabOnDisconnect = this.chkAutoCloseTabOnDisconnect.Active;
        OptionManager.Options.PromptOnboardingOnStartUp = this.chkPromptOnboardingOnStartUp.Active;
        OptionManager.Options.EmbedDatasourceWebInterface = this.chkEmbedDatasourceWebInterface.Active;
        OptionManager.Options.WebViewHardwareAcceleration = this.chkWebBrowserHardwareAcceleration.Active;
        OptionManager.Options.LegacyOnlineDriveApi = this.chkUseLegacyOnlineDriveApi.Active;
        
        // Column 1 of the combo model holds the enum value. When no item is selected, the stored
        // option keeps its previous value.
        if (this.cbLogTypes.GetActiveIter(out var iter))
        {
            OptionManager.Options.LocalLogRecord = (LocalLogRecordType)this.cbLogTypes.Model.GetValue(iter, 1);
        }
        
        if (this.cbOfflineEngine.GetActiveIter(out var offlineIter))
        {
            OptionManager.Options.OfflineEngineType = (OfflineEngineType)this.cbOfflineEngine.Model.GetValue(offlineIter, 1);
        }
        
        // ValueAsInt gives an integer here, while OnButFlags casts the same value to DebugLevel.
        OptionManager.Options.DebugLevel = this.sbDebugLevel.ValueAsInt;
        
        return true;
    }

    #region Event Handler

    /// <summary>
    /// Opens the flags dialog preset to the spin button's current level. Only an Ok response copies
    /// the chosen level back, and the using declaration disposes the dialog on every path.
    /// </summary>
    private void OnButFlags(object sender, EventArgs args)
    {
        using var debugLevelWindow = new DebugLevelWindow();
        debugLevelWindow.DebugLevel = (DebugLevel)this.sbDebugLevel.ValueAsInt;
        if (debugLevelWindow.Run() == (int)ResponseType.Ok)
            this.sbDebugLevel.Value = (int)debugLevelWindow.DebugLevel;
    }

    #endregion
}
