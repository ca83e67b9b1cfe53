// ActionStateManager.OpenAndHelp.cs's states whose command opens the Linux program's GTK code editor (CodeEditorWindow), moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Windows;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients.Enums;
using Daldevel.RemoteDesktopManager.Engine;
using Avalonia.Layout;
using Client.Views.Controls;
using Client.Windows;
using Microsoft.Win32;
using Client.Business_Temp;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Dialogs;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Backup;
using Daldevel.RemoteDesktopManager.Automation;
using Daldevel.RemoteDesktopManager.Business.Automation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        internal static ActionState ViewScriptState
        {
            get
            {
                return viewScriptState ??= new ActionState()
                {
                    Visible = (_, states) => AllowEnabledEvenOffline(states) && states.CanViewEmbeddedScript && states.CanEdit,
                    Command = (engine, source) =>
                    {
                        // For PAM entries, the PAM document is shown here, not an embedded script.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                        {
                            PamVaultManager.ViewDocument(engine, source.CurrentConnection);
                        }
                        else
                        {
                            // The editor is disposed when this block exits, after Run returns.
                            using var embeddedScript = new CodeEditorWindow(ImageResources.GetSvgLargeImage(SvgNames.TextCode, ImagePaletteType.Opacity), UIResources.gbEditor);
                            embeddedScript.Editor.Source = source.CurrentConnection.Script.EmbeddedScript;
                            // The script is shown read-only, so changes in the editor are not
                            // applied back to the entry.
                            embeddedScript.ReadOnly = true;
                            embeddedScript.Run();
                        }
                    }
                };
            }
        }
    }
}
