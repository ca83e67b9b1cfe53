/*
 * Edits a JavaScript session tool whose script is embedded in the connection. The script text is
 * copied into a field at construction and changed only through the code editor window.
 * SaveInConnection writes it back, skipping connections of another tool type and rejecting an
 * empty script on new entries.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Windows;
using Client.Views.Controls;

namespace Client.Views.Connections.SessionToolSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.JavaScriptSessionToolConnectionTypeDescriptor))]
    public class JavaScriptSessionToolSettings : BaseConnectionSettingsView
    {
        #region Properties
        
        #region EmbeddedScript

        private string embeddedScript;

        #endregion

        /// <summary>
        /// Always returns EmbeddedScript, so SaveInConnection always marks the script as embedded
        /// and its mode check always passes.
        /// </summary>
        public CommandScript CurrentCommandScript
        {
            get { return CommandScript.EmbeddedScript;}
        }

        #endregion

        #region Constructors

        public JavaScriptSessionToolSettings(ConnectionEngine engine, Connection connection, ConnectionEditMode mode) : base(engine, connection, mode)
        {
            embeddedScript = Connection.Script.EmbeddedScript;
        }

        #endregion

        #region Events

        /// <summary>
        /// The editor starts from the current field value, and the field is replaced only when the
        /// dialog returns Ok; any other response keeps the previous script. The using block
        /// disposes the window afterwards.
        /// </summary>
        private void OnEditEmbeddedScriptClicked(object sender, EventArgs args)
        {
            using (CodeEditorWindow window = new CodeEditorWindow(ImageResources.GetSvgLargeImage(SvgNames.TextCode, ImagePaletteType.Action), UIResources.gbWebCustomScript))
            {
                window.Editor.Source = embeddedScript;
                ResponseType response = (ResponseType) window.Run();

                    if(response == ResponseType.Ok)
                        embeddedScript = window.Editor.Source;
                }
            }

            #endregion

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For another session tool type, this page saves nothing and reports success, so it
            // never blocks the save.
            if (connectionToSave.Tools.ConnectionType != SessionToolConnectionType.JavaScript)
                return true;

            // Only new connections require a script; an existing one can be stored with an empty
            // script.
            if (ConnectionEditMode == ConnectionEditMode.New && CurrentCommandScript == CommandScript.EmbeddedScript && string.IsNullOrEmpty(embeddedScript))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmbeddedScriptIsEmpty);
                return false;
            }

            connectionToSave.Script.IsEmbeddedScript = CurrentCommandScript == CommandScript.EmbeddedScript;
			connectionToSave.Script.EmbeddedScript = embeddedScript;

			return true;
        }
    }
}
