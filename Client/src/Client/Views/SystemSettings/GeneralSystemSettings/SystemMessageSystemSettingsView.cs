/*
 * Edits the data source's system message in a multi-line text view. The constructor binds the
 * widgets, adds a notice built in code into the warning box, and loads the stored message through
 * `StringUtils.ReplaceXmlLine`. `Save` writes the buffer text back as it stands. Clearing only
 * empties the buffer, so the stored message changes only when `Save` runs.
 */
using Gtk;
using Client.Views.SystemSettings.Base;
using Client.Views.Controls;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public class SystemMessageSystemSettingsView : BaseSystemSettingsView
    {
        [Builder.Object] private readonly Box boxWarning;
        [Builder.Object] private readonly TextView txtSystemMessage;
        [Builder.Object] private readonly Button butClear;
        /// <summary>
        /// Created in code rather than by the builder, and it lives inside `boxWarning`.
        /// </summary>
        private readonly InfoTextView infoTextViewWarning;

        public SystemMessageSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine) { }

        private SystemMessageSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("SystemMessageSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.infoTextViewWarning = new InfoTextView
            {
                Text = UIResources.lblTheMessageWillDisplayOnEveryOpenOfTheDataSourceAndWhenTheMessageHasChanged
            };
            this.boxWarning.Add(infoTextViewWarning);
            // Loading runs after `Autoconnect`, since it writes into the bound text view.
            this.LoadSettings(this.Engine.DataSource);
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.SystemMessage = this.txtSystemMessage.Buffer.Text;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            // The stored text passes through `StringUtils.ReplaceXmlLine` before display, while
            // `Save` stores the edited buffer text directly.
            this.txtSystemMessage.Buffer.Text = StringUtils.ReplaceXmlLine(settings.SystemMessage);
        }

        /// <summary>
        /// Empties only the buffer; `Save` then stores an empty message.
        /// </summary>
        private void OnClear(object sender, System.EventArgs args)
        {
            this.txtSystemMessage.Buffer.Text = string.Empty;
        }
    }
}
