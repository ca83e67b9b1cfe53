/*
 * Edits the embedded JavaScript of a JavaScript session tool. The constructor copies the
 * connection's script into a private field, and the editor window works on that copy, replacing it
 * only when closed with OK. SaveInConnection writes the field back, so nothing reaches the
 * connection until save.
 */
using System;

using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.SessionTool;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Flow;
using Client.Utils;
using Client.Windows;

namespace Client.Views.Connections.SessionToolSettings
{
    [EditorForTypeDescriptor(typeof(JavaScriptSessionToolConnectionTypeDescriptor))]
    public class JavaScriptSessionToolSettings : BaseConnectionSettingsView
    {
        private string embeddedScript;

        public JavaScriptSessionToolSettings(Connection connection, ConnectionEditMode mode) : base(connection, mode)
        {
            this.embeddedScript = Connection.Script.EmbeddedScript;
        }

        public CommandScript CurrentCommandScript
        {
            // Always EmbeddedScript, so both CurrentCommandScript tests in SaveInConnection are
            // always true.
            get { return CommandScript.EmbeddedScript; }
        }

        #region Event raised
        
        private void OnEditEmbeddedScriptClicked(object sender, EventArgs args)
        {
            // Any response other than Ok leaves the working copy unchanged; the using block
            // disposes the window either way.
            using (CodeEditorWindow win = new CodeEditorWindow(ImageResources.RibbonTextCodeLarge, UIResources.gbWebCustomScript))
            {
                win.Editor.Source = embeddedScript;

                int response = win.Run();

                if (response != (int)ResponseType.Ok)
                {
                    return;
                }

                embeddedScript = win.Editor.Source;
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Connections whose session tool type is not JavaScript pass without their script
            // fields being touched.
            if (connectionToSave.Tools.ConnectionType != SessionToolConnectionType.JavaScript)
            {
                return true;
            }
            
            // An empty script blocks only the adding of a new connection; when an existing one is
            // edited, an empty script is saved as is.
            if (ConnectionEditMode == ConnectionEditMode.Add && CurrentCommandScript == CommandScript.EmbeddedScript && string.IsNullOrEmpty(embeddedScript))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmbeddedScriptIsEmpty);
                return false;
            }
            
            connectionToSave.Script.IsEmbeddedScript = (CurrentCommandScript == CommandScript.EmbeddedScript);
            connectionToSave.Script.EmbeddedScript = embeddedScript;

            return true;
        }
        
        #endregion
    }
}
