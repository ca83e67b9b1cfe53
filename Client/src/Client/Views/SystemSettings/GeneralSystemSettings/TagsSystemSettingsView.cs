/*
 * Edits the data source's default tags as free text. The constructor loads the stored tags into a
 * text view, and `Save` writes the buffer back. The edit button opens a keyword picker seeded with
 * the keywords parsed from the current text. On OK it replaces the text with the chosen keywords
 * joined by single spaces; on any other response the text is left as it was.
 */
using System;
using Gtk;
using Client.Views.SystemSettings.Base;
using Client.Windows;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public class TagsSystemSettingsView : BaseSystemSettingsView
    {
        [Builder.Object] private readonly TextView txtTags;
        [Builder.Object] private readonly Button butEditTags;

        public TagsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine) { }

        private TagsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("TagsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.LoadSettings(this.Engine.DataSource);
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DefaultTags = this.txtTags.Buffer.Text;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            this.txtTags.Buffer.Text = settings.DefaultTags;
        }

        /// <summary>
        /// The `using` declaration disposes the window when the method returns, whatever the
        /// response was.
        /// </summary>
        private void OnEditTags(object sender, EventArgs args)
        {
            using AddKeywordWindow window = new AddKeywordWindow(KeywordsManager.GetKeywords(this.txtTags.Buffer.Text));
            if (window.Run() != (int)ResponseType.Ok)
                return;

            // Each keyword is followed by a space and the trailing one is trimmed, so "web" and
            // "prod" become "web prod"; an empty selection yields an empty string.
            string keywords = string.Empty;

            foreach (string keyword in window.SelectedKeywords)
                keywords += keyword + " ";

            this.txtTags.Buffer.Text = keywords.TrimEnd();
        }
    }
}
