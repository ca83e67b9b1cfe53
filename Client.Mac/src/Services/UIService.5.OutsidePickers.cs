// Moved unchanged from UIService.SelectEntries.cs: pickers nothing calls through IUIService, which wait on what doesn't build:
// the CyberArk safe picker (another version's SelectCyberArkAccountViewController), the Secret Server picker (its
// sheet's tree model, SecretServerTreeViewModel, is in no version) and the ScreenConnect one (a session type the tree lacks).
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using PasswordManagerAccess.LastPass;
using PasswordManagerAccess.OnePassword;
using PasswordManagerAccess.StickyPassword;
using Client;
using Daldevel.RemoteDesktopManager.Business.Helpers.CyberArk;
using Daldevel.RemoteDesktopManager.Business.Helpers.GoToAssist;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Business.TeamDeskHelpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Platform;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService
    {
        public CyberArkAccountV10 ShowSelectCyberArkAccount(CyberArkSafe[] safes, string url, string virtualAppName, string token)
        {
            using (var frm = new SelectCyberArkAccountViewController(safes, url, virtualAppName, token))
            {
                // Any result other than OK counts as a cancel and yields null. The using block
                // disposes the controller on both paths.
                if (frm.ShowDialog() != DialogResult.OK)
                    return null;
                return frm.SelectedAccount;
            }
        }

        public ScreenConnectConnection ShowSelectScreenConnectSession(ScreenConnectServer screenConnectServer, System.Collections.Generic.IEnumerable<ScreenConnectSession> sessions)
        {
            var frm = new SelectScreenConnectSessionViewController(screenConnectServer, sessions);
            // Only an explicit Cancel returns null; any other result returns the controller's
            // current connection.
            if (frm.RunSheetForController() == DialogResult.Cancel)
                return null;
            else
                return frm.CurrentConnection;
        }

        public SecretServerEntry ShowSelectSecretServerEntry(CredentialsConnection credential, SecretServerReader reader)
        {
            // A supplied reader is reused; otherwise a new one is built from the credential. When
            // the proxy is not connected, null is returned and no sheet is shown.
            var secretReader = reader == null ? new SecretServerReader(credential) : reader;
            if (!secretReader.Proxy.IsConnected)
                return null;

            var frm = new SelectSecretServerEntryViewController(credential, secretReader);
            // Cancel and OK without a selected secret both return null.
            if (frm.RunSheetForController() != DialogResult.OK || frm.SelectedSecretServerEntry == null)
                return null;

            return frm.SelectedSecretServerEntry;
        }
    }
}
