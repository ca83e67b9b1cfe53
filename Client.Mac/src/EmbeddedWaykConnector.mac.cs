/*
 * Prepares a Wayk connection for embedding by making sure the needed credentials exist, prompting
 * the user when they are missing. CreateFrame chooses a prompt from the preferred auth type and
 * the UseSrdAuthentication flag. Anything the user enters is stored back on the connection's Wayk
 * settings. A cancelled or empty prompt makes CreateFrame return null instead of a view.
 */
using System;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Core.Models.Entry;
using Daldevel.Proxy;
using Daldevel.RemoteDesktopManager.Business.Connector;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Wayk;
using Daldevel.Wayk.Native.macOS;
using Resource = Daldevel.RemoteDesktopManager.Properties.UIResources;
using WaykAuthType = Daldevel.Hub.Interoperability.Common.WaykAuthType;


namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(WaykConnectionTypeDescriptor), true)]
    public class EmbeddedWaykConnector: EmbeddedConnector
    {
        public EmbeddedWaykConnector(): base()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            var waykAuthType = result.Connection.Wayk.PreferredAuthType;

            switch (waykAuthType)
            {
                // These two stacked labels share one password-only branch, and their guards limit
                // it to connections where SRD authentication is off.
                case WaykAuthType.Default when !result.Connection.Wayk.UseSrdAuthentication:
                case WaykAuthType.SecureRemotePassword when !result.Connection.Wayk.UseSrdAuthentication:
                    {
                        if (String.IsNullOrEmpty(result.Connection.Wayk.Password))
                        {
                            // The entered password is stored on the connection, so the prompt
                            // appears only when none is saved yet.
                            result.Connection.Wayk.Password = Kernel.UIService.ShowLoginPassword(Resource.lblPassword, null);
                        }

                        // Checked again after the prompt: an empty entry or a cancelled dialog
                        // yields null and no view is created.
                        if (string.IsNullOrEmpty(result.Connection.Wayk.Password))
                        {
                            return null;
                        }
                        break;
                    }
                // Matches any auth type once UseSrdAuthentication is set, because the earlier
                // guards exclude that case. If either the username or the password is missing, the
                // user is asked for both and both are overwritten.
                case var _ when result.Connection.Wayk.UseSrdAuthentication:
                    {
                        if (string.IsNullOrEmpty(result.Connection.Wayk.Password) || string.IsNullOrEmpty(result.Connection.Wayk.Username))
                        {
                            var loginView = new LoginUsernamePasswordViewController(null, null, null, null);
                    
                            // Any result other than OK, including closing the sheet, stops the
                            // connection with null.
                            if (DialogHelper.RunSheetForController(loginView) != System.Windows.Forms.DialogResult.OK)
                                return null;
                            result.Connection.Wayk.Username = loginView.Username;
                            result.Connection.Wayk.Password = loginView.Password;
                        }
                        break;
                    }
                // Other auth types with SRD authentication off open the view without a prompt.
                default:
                    break;
            }
            
            return new EmbeddedWaykViewController(result);
        }
    }
}
