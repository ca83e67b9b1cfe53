/*
 * Edits the custom JavaScript setting of a web browser connection. The script is either text kept
 * in this view or a link to a JavaScript session tool, chosen from a combo or a selection window.
 * LoadSettings fills the widgets and embeddedScript from the connection when the view is built,
 * and the editor dialog changes only embeddedScript. SaveInConnection writes the type together
 * with either the script text or the link ID, clearing the other. SetControlStates shows the
 * widgets that fit the chosen type.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using static Gtk.Builder;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationScriptView : BaseConnectionSettingsView
    {
        #region Private Fields

        [Object]
        private readonly ComboBox cbScriptType;
        [Object]
        private readonly ComboBox cbLinkedScript;
        [Object]
        private readonly LinkButton btnCustomScript;
        [Object]
        private readonly Button btnBrowseScript;

        /// <summary>
        /// Holds the script text between edits; it reaches the connection only through
        /// SaveInConnection.
        /// </summary>
        private string embeddedScript = string.Empty;

        #endregion Private Fields

        #region Public Constructors

        public WebBrowserAuthenticationScriptView(ConnectionEngine engine, Connection connection)   
            : base(engine, connection, ConnectionEditMode.OBSOLETE)
        {
            LoadSettings();
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Web.CustomJavaScriptType = cbScriptType.GetSelectedValue<WebBrowserCustomScriptType>();
            
            // NoScript and Embedded both keep the script text and clear the link, so text written
            // under NoScript is preserved. Every other type clears the text and stores the linked
            // script's IDString, or an empty string when none is selected.
            switch (connectionToSave.Web.CustomJavaScriptType)
            {
                case WebBrowserCustomScriptType.NoScript:
                case WebBrowserCustomScriptType.Embedded:
                    connectionToSave.Web.CustomJavaScript = this.embeddedScript;
                    connectionToSave.Web.CustomJavaScriptLinkID = string.Empty;
                    break;

                default:
                    connectionToSave.Web.CustomJavaScript = string.Empty;
                    connectionToSave.Web.CustomJavaScriptLinkID = this.cbLinkedScript.GetSelectedValue<Connection>()?.IDString ?? string.Empty;
                    break;
            }

            return true;
        }

        #endregion Public Methods

        #region Private Methods

        private void LoadSettings()
        {
            // The type combo selects the row that matches the stored type.
            WidgetUtils.PopulateLocalized(cbScriptType, type => this.Connection.Web.CustomJavaScriptType == type, new[]
            {
                WebBrowserCustomScriptType.Embedded
            });
            UIHelper.LoadJavaScriptSessions(this.Engine, this.cbLinkedScript);

            // The linked script is restored only for LinkedSessionTool. The embedded text is
            // loaded whatever the type, so switching back to Embedded shows it again.
            if (this.Connection.Web.CustomJavaScriptType == WebBrowserCustomScriptType.LinkedSessionTool)
            {
                cbLinkedScript.SelectValue<Connection>(c => c.IDString == this.Connection.Web.CustomJavaScriptLinkID);
            }

            this.embeddedScript = this.Connection.Web.CustomJavaScript;
        }

        /// <summary>
        /// The editor link is shown for NoScript and Embedded; the linked script combo and its
        /// browse button only for LinkedSessionTool.
        /// </summary>
        private void SetControlStates()
        {
            var selected = cbScriptType.GetSelectedValue<WebBrowserCustomScriptType>();
            btnCustomScript.Visible = selected
                is WebBrowserCustomScriptType.NoScript
                or WebBrowserCustomScriptType.Embedded;

            btnBrowseScript.Visible = cbLinkedScript.Visible = selected == WebBrowserCustomScriptType.LinkedSessionTool;
        }

        private void OnScriptTypeChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnCustomScriptClicked(object sender, EventArgs args)
        {
            // The editor starts from the current text. On anything but OK the text is left as it
            // was, and the using disposes the window on every path.
            using var codeEditor = new CodeEditorWindow(ImageResources.GetSvgLargeImage(SvgNames.TextCode, ImagePaletteType.EmbeddedWebCustomJavascript), UIResources.gbWebCustomScript);
            codeEditor.Editor.Source = this.embeddedScript;

            if (codeEditor.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            this.embeddedScript = codeEditor.Editor.Source;
        }

        private void OnBrowseScript(object sender, EventArgs args)
        {
            using (var selectWindow = new SelectEntryWindow(ConnectionContent.Local))
            {
                // Lists JavaScript session tools of the current UI engine, followed by those of
                // the global engine.
                selectWindow.LoadConnectionList(
                    EngineCurrencyManager
                        .CurrentUIEngine
                        .SessionTools
                        .Where(c => c.Tools.ConnectionType == SessionToolConnectionType.JavaScript)
                        .Concat(
                            EngineCurrencyManager
                                .GlobalEngine
                                .SessionTools
                                .Where(c => c.Tools.ConnectionType == SessionToolConnectionType.JavaScript)
                        ).ToArray()
                );

                if (selectWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // On OK the combo selects the entry whose IDString matches the chosen tool; the
                // combo itself was filled by LoadJavaScriptSessions, not by this list.
                this.cbLinkedScript.SelectValue<Connection>(c => c.IDString == selectWindow.SelectedConnection.IDString);
            }
        }

        #endregion Private Methods
    }
}
