/*
 * Shows and edits the private and user vault policy checkboxes of a data source's settings. The
 * constructor reads the editable settings from the data source into six checkboxes. Save copies
 * each checkbox back onto whatever settings object the caller passes in. The "allow private vault"
 * box is stored inverted as DisablePrivateVault, while the other five map one to one. Save does no
 * validation and always returns true, so this page never blocks the settings dialog from saving.
 */
using Client.Helpers;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings;

public class PrivateVaultSystemSettingsView : BaseSystemSettingsView
{
    [Builder.Object] private readonly CheckButton chkAllowPrivateVault;
    [Builder.Object] private readonly CheckButton chkAllowCredentialRepositoryInPrivateVault;
    [Builder.Object] private readonly CheckButton chkIncludePrivateVaultLogs;
    [Builder.Object] private readonly CheckButton chkAllowMacroScriptToolUsageFromPrivateVault;
    [Builder.Object] private readonly CheckButton chkAllowGlobalVaultInUserVault;
    [Builder.Object] private readonly CheckButton chkDisableUserVaultExport;
    
    public PrivateVaultSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The builder is passed through so that the same instance supplies the root widget to the base
    /// class and then fills the Builder.Object fields. Autoconnect must run before any field is
    /// touched, or the fields are still null.
    /// </summary>
    private PrivateVaultSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("PrivateVaultSystemSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings = dataSource.GetEditDataSourceSettings();
        // The checkbox shows the opposite of DisablePrivateVault. Save inverts it again, so
        // loading and then saving without edits leaves the value unchanged.
        this.chkAllowPrivateVault.Active = !settings.DisablePrivateVault;        
        this.chkAllowCredentialRepositoryInPrivateVault.Active = settings.AllowCredentialRepositoryInPrivateVault;
        this.chkIncludePrivateVaultLogs.Active = settings.IncludePrivateVaultLogs;
        this.chkAllowMacroScriptToolUsageFromPrivateVault.Active = settings.AllowMacroScriptToolUsageFromPrivateVault;
        this.chkDisableUserVaultExport.Active = settings.DisableUserVaultExport;
        this.chkAllowGlobalVaultInUserVault.Active = settings.AllowGlobalVaultInUserVault;
	}       
    
    /// <summary>
    /// Writes into the settings instance given by the caller, not the one read in the constructor.
    /// Every field is overwritten from the current checkbox state.
    /// </summary>
    public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings)
	{ 
		settings.DisablePrivateVault = !this.chkAllowPrivateVault.Active;
		settings.AllowCredentialRepositoryInPrivateVault = this.chkAllowCredentialRepositoryInPrivateVault.Active;
		settings.IncludePrivateVaultLogs = this.chkIncludePrivateVaultLogs.Active;
		settings.AllowMacroScriptToolUsageFromPrivateVault = this.chkAllowMacroScriptToolUsageFromPrivateVault.Active;
        settings.DisableUserVaultExport = this.chkDisableUserVaultExport.Active;
        settings.AllowGlobalVaultInUserVault = this.chkAllowGlobalVaultInUserVault.Active;
		return true;
	}
}
