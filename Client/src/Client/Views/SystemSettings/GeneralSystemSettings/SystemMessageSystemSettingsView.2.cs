/*
 * Edits the message that a data source shows to users. The constructor adds an informational note
 * to boxWarning and then loads the stored message, passed through StringUtils.ReplaceXmlLine, into
 * the text view. Save stores the buffer text back without any conversion, and OnClear only empties
 * the buffer.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings;

public class SystemMessageSystemSettingsView : BaseSystemSettingsView
{
    [Builder.Object] private readonly Box boxWarning;
    [Builder.Object] private readonly TextView txtSystemMessage;
    [Builder.Object] private readonly Button butClear;
    private readonly InfoTextView infoTextViewWarning;
    
	public SystemMessageSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
	{
    }

    private SystemMessageSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("SystemMessageSystemSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        // The note is created in code rather than the builder file and placed inside the
        // boxWarning container.
        infoTextViewWarning = new InfoTextView()
        {
            Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblTheMessageWillDisplayOnEveryOpenOfTheDataSourceAndWhenTheMessageHasChanged
        };
        boxWarning.Add(infoTextViewWarning);
        LoadSettings(dataSource);
	}	

	public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
	{
		dataSourceSettings.SystemMessage = this.txtSystemMessage.Buffer.Text;
		return true;
	}

	private void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
	{ 
		Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
		// Display uses the ReplaceXmlLine result, while Save writes the raw buffer text, so the
		// two steps are not exact inverses.
		this.txtSystemMessage.Buffer.Text = StringUtils.ReplaceXmlLine(dataSourceSettings.SystemMessage);
	}
	
	/// <summary>
	/// Only the buffer is emptied. The stored message changes to empty only when Save runs
	/// afterward.
	/// </summary>
	private void OnClear(object sender, EventArgs args)
	{
		this.txtSystemMessage.Buffer.Text = string.Empty;
	}
}
