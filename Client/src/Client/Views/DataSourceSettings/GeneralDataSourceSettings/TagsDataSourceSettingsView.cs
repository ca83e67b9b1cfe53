/*
 * Edits a data source's default tags as space-separated text. Loading joins the stored tags with
 * spaces. Save splits the text through KeywordsManager.GetKeywords and stores each keyword's
 * Value. The edit button opens a keyword picker seeded with the same parsed keywords, and when the
 * picker is confirmed its selection replaces the text.
 */
using System.Linq;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Button = Gtk.Button;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
    public class TagsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
#pragma warning disable CS0649

        [Builder.Object]
        private readonly TextView txtTags;
        [Builder.Object]
        private readonly Button butEditTags;

#pragma warning disable CS0169

        public TagsDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        { }

        private TagsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            
            LoadSettings(dataSource);
        }
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DefaultTags = KeywordsManager.GetKeywords(this.txtTags.Buffer.Text).Select(keyword => keyword.Value).ToArray();

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            
            // A null tag list shows as empty text; tags a and b show as "a b".
            this.txtTags.Buffer.Text = string.Join(" ", settings.DefaultTags ?? System.Array.Empty<string>());
        }


        private void OnEditTags(object sender, System.EventArgs args)
        {
            var window = new AddKeywordWindow(KeywordsManager.GetKeywords(this.txtTags.Buffer.Text));
            try
            {
                // Any response other than Ok leaves the text untouched, and the finally block
                // still destroys the window.
                if (window.Run() != (int)ResponseType.Ok)
                    return;

                var tags = string.Empty;
                foreach (var s in window.SelectedKeywords)
                {
                    tags += s + " ";
                }

                // Each keyword is followed by a space, so trimming removes the last one: a and b
                // give "a b", and no selection gives empty text.
                tags = tags.TrimEnd();
                this.txtTags.Buffer.Text = tags;
            }
            finally
            {
                window.Destroy();
            }
        }
    }
}
