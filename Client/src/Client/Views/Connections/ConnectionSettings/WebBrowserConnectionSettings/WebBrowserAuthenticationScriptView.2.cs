/*
 * Lets the user choose how a web connection runs custom JavaScript: as script text stored with the
 * connection, or as a link to a separate JavaScript session. The text is held in embeddedScript
 * across LoadSettings, the editor window and SaveInConnection, so edits reach the connection only
 * when it is saved. The linked session is chosen in cbLinkedScript, either directly or through the
 * browse dialog.
 */
using System;
using System.Linq;
using System.Text.Json;
using Client.Core;
using Client.Helpers;
using Client.Splash;
using Client.Utils;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationScriptView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ComboBox cbScriptType;
        [Builder.Object] private readonly ComboBox cbLinkedScript;
        [Builder.Object] private readonly LinkButton btnCustomScript;
        [Builder.Object] private readonly Button btnBrowseScript;

        /// <summary>
        /// Working copy of the script text; only LoadSettings and an OK in the code editor change
        /// it.
        /// </summary>
        private string embeddedScript = string.Empty;
        public WebBrowserAuthenticationScriptView(Connection connection) : base(connection)
        {
            LoadSettings();
        }

        /// <summary>
        /// EMBEDDED and LINK store the working text and clear the link ID. Any other type, such as
        /// CONNECTION, clears the text and stores the selected session's IDString, or an empty
        /// string when no session is selected.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Web.CustomJavaScriptType = WidgetUtils.GetSelectedValue<WebBrowserCustomScriptType>(cbScriptType);

            switch (connectionToSave.Web.CustomJavaScriptType)
            {
                case WebBrowserCustomScriptType.LINK:
                case WebBrowserCustomScriptType.EMBEDDED:
                {
                    connectionToSave.Web.CustomJavaScript = embeddedScript;
                        connectionToSave.Web.CustomJavaScriptLinkID = string.Empty;
                        break;
                }
                default:
                {
                    connectionToSave.Web.CustomJavaScript = string.Empty;
                        connectionToSave.Web.CustomJavaScriptLinkID = WidgetUtils.GetSelectedValue<Connection>(cbLinkedScript)?.IDString ?? string.Empty;
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the type combo with the stored type preselected and loads the JavaScript sessions.
        /// For CONNECTION it selects the session whose IDString matches the stored link ID.
        /// </summary>
        private void LoadSettings()
        {
            WidgetUtils.PopulateLocalized(cbScriptType,
                type => Connection.Web.CustomJavaScriptType == type,
                new[] { WebBrowserCustomScriptType.LINK });

            UIHelper.LoadJavaScriptSessions(cbLinkedScript);

            if (Connection.Web.CustomJavaScriptType == WebBrowserCustomScriptType.CONNECTION)
            {
                WidgetUtils.SetValue<Connection>(cbLinkedScript,
                    c => c.IDString == Connection.Web.CustomJavaScriptLinkID);
            }

            embeddedScript = Connection.Web.CustomJavaScript;
        }

        /// <summary>
        /// The editor link is shown for EMBEDDED and LINK; the session combo and browse button are
        /// shown only for CONNECTION.
        /// </summary>
        private void SetControlStates()
        {
            WebBrowserCustomScriptType type = WidgetUtils.GetSelectedValue<WebBrowserCustomScriptType>(cbScriptType);
            btnCustomScript.Visible = type is WebBrowserCustomScriptType.EMBEDDED or WebBrowserCustomScriptType.LINK;
            btnBrowseScript.Visible = cbLinkedScript.Visible = type == WebBrowserCustomScriptType.CONNECTION;
        }

        private void OnScriptTypeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Opens a code editor on the working copy; closing it with anything other than OK discards
        /// the edits.
        /// </summary>
        private void OnCustomScriptClicked(object sender, EventArgs args)
        {
            using CodeEditorWindow window = new CodeEditorWindow(ImageResources.RibbonTextCodeLarge, Properties.UIResources.gbWebCustomScript);
            window.Editor.Source = embeddedScript;
            ResponseType response = (ResponseType)window.Run();
            if (response != ResponseType.Ok)
                return;
            embeddedScript = window.Editor.Source;
        }


        /// <summary>
        /// Offers the JavaScript session tools of the current UI engine followed by those of the
        /// global engine. On OK it selects the chosen session in cbLinkedScript by IDString.
        /// </summary>
        private void OnBrowseScript(object sender, EventArgs args)
        {
            using var window = new SelectEntryWindow(ConnectionContent.WEBSITE);
            window.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.SessionTools
                .Where(c => c.Tools.ConnectionType == SessionToolConnectionType.JAVA_SCRIPT)
                .Concat(
                    EngineCurrencyManager.GlobalEngine.SessionTools.Where(c =>
                        c.Tools.ConnectionType == SessionToolConnectionType.JAVA_SCRIPT))
                .ToArray());
            ResponseType response = (ResponseType)window.Run();
            if (response != ResponseType.Ok)
                return;
            WidgetUtils.SetValue<Connection>(cbLinkedScript, c => c.IDString == window.SelectedConnection.IDString);
        }
    }
}
