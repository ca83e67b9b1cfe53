/*
 * Shows and edits one flag from the data source's editable settings: whether a passphrase is
 * enforced when sending messages. The constructor binds and translates the builder widgets, then
 * copies the flag into the checkbox. Save copies the checkbox state into the settings object it is
 * given and always reports success.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.SystemSettings.GeneralSystemSettings;
using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

public class SecureMessageSystemSettingsView : BaseSystemSettingsView
{
    [Builder.Object] private readonly CheckButton chkEnforcePassphraseWhenSendingMessages;
    
    public SecureMessageSystemSettingsView(ConnectionEngine engine) :
        this(BuilderHelper.CreateBuilder(), engine)
    {
    }
    
    /// <summary>
    /// Widgets are bound by Autoconnect before settings are loaded into them.
    /// </summary>
    private SecureMessageSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("SecureMessageSystemSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        LoadSettings(Engine.DataSource);
    }

    public override bool Save(DataSourceSettings dataSourceSettings)
    {
        // Only the passphrase flag is written. Save always succeeds.
        dataSourceSettings.DaldevelSendRequirePassphrase = this.chkEnforcePassphraseWhenSendingMessages.Active;

        return true;
    }

    /// <summary>
    /// Reads from GetEditDataSourceSettings, while Save writes into whatever settings object its
    /// caller passes, so the two may be different instances.
    /// </summary>
    private void LoadSettings(Business.DataSources.BaseConnectionDataSource dataSource)
    {
        var dataSourceSettings = dataSource.GetEditDataSourceSettings();
        this.chkEnforcePassphraseWhenSendingMessages.Active = dataSourceSettings.DaldevelSendRequirePassphrase;
    }
}
