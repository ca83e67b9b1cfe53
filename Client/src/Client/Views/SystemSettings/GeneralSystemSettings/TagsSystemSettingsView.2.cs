/*
 * Edits a data source's default tags as space-separated text. LoadSettings joins the stored tags
 * with spaces, and Save parses the text through KeywordsManager.GetKeywords and stores each
 * keyword's Value. OnEditTags opens AddKeywordWindow seeded with the current keywords, and on OK
 * replaces the text with the chosen keywords.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings;

public class TagsSystemSettingsView : BaseSystemSettingsView
{
    [Builder.Object] private readonly TextView txtTags;
    [Builder.Object] private readonly Button butEditTags;
    
	public TagsSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
	{
    }

    private TagsSystemSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("TagsSystemSettingsView"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        LoadSettings(dataSource);
	}

	public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
	{
		// The stored tags are whatever KeywordsManager extracts from the text, not the raw words
		// split on spaces.
		dataSourceSettings.DefaultTags = KeywordsManager.GetKeywords(this.txtTags.Buffer.Text).Select(keyword => keyword.Value).ToArray();
		return true;
	}

	private void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
	{ 
		Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
		// A null tag list shows as empty text. For example, ["a", "b"] becomes "a b".
		this.txtTags.Buffer.Text = string.Join(" ", dataSourceSettings.DefaultTags ?? Array.Empty<string>());
	}

	private void OnEditTags(object sender, EventArgs args)
	{
		var existingKeywords = KeywordsManager.GetKeywords(this.txtTags.Buffer.Text, Array.Empty<Daldevel.RemoteDesktopManager.Business.Connection>());
		
		// The using block disposes the window on both the cancel and the OK path.
		using (AddKeywordWindow addKeywordWindow = new AddKeywordWindow(existingKeywords))
		{
			// Any response other than Ok leaves the text as it was.
			if (addKeywordWindow.Run() != (int)ResponseType.Ok)
				return;
			
			string text = string.Empty;
			// Each keyword is followed by a space, and TrimEnd removes the last one. For example,
			// "x" and "y" give "x y ", which becomes "x y", and an empty selection clears the
			// text.
			foreach (string str1 in addKeywordWindow.SelectedKeywords)
				text = text + str1 + " ";
			this.txtTags.Buffer.Text = text.TrimEnd();
		}
	}
}
