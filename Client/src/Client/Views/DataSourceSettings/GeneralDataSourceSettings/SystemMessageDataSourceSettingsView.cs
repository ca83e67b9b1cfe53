/*
 * Edits the system message of a data source in a multi-line text box, with a warning note and a
 * clear button. The constructor binds the widgets, adds an InfoTextView with the warning text to
 * the warning box and loads the stored message. Save copies the buffer text into the given
 * settings. The clear handler only empties the buffer, so nothing is stored until Save runs.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Button = Gtk.Button;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
    public class SystemMessageDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
#pragma warning disable CS0649

        [Builder.Object]
        private readonly Box boxWarning;
        [Builder.Object]
        private readonly TextView txtSystemMessage;
        [Builder.Object]
        private readonly Button butClear;

#pragma warning disable CS0169

        /// <summary>
        /// Created in code rather than by the builder, then placed inside boxWarning.
        /// </summary>
        private readonly Views.Controls.InfoTextView infoTextViewWarning;

        public SystemMessageDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        { }

        private SystemMessageDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.infoTextViewWarning = new Views.Controls.InfoTextView()
            {
                Text = UIResources.lblTheMessageWillDisplayOnEveryOpenOfTheDataSourceAndWhenTheMessageHasChanged
            };
            this.boxWarning.Add(this.infoTextViewWarning);
            LoadSettings(dataSource);
        }
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.SystemMessage = this.txtSystemMessage.Buffer.Text;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            
            // The stored message is passed through ReplaceXmlLine before it fills the buffer.
            this.txtSystemMessage.Buffer.Text = settings.SystemMessage.ReplaceXmlLine();
        }


        private void OnClear(object sender, EventArgs args)
        {
            // Only the text box is cleared; the settings keep the old message until Save writes
            // the empty buffer.
            this.txtSystemMessage.Buffer.Text = string.Empty;
        }

    }
}
