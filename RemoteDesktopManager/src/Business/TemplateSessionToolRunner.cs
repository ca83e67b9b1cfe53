/*
 * Opens a session tool defined by a template. The template is found by the tool's ID and cloned.
 * The clone takes the name, group, image, VPN and information settings along with the session.
 * Credentials are then prepared and the clone is opened as a normal connection. A missing ID, an
 * unknown template or aborted credential preparation ends without opening, and null is always
 * returned.
 */
using System;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TemplateSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, Managers.ConnectionEngine engine = null)
        {
            base.Execute(sessionToolConnection, session, engine);

            if (String.IsNullOrEmpty(sessionToolConnection.Tools.TemplateID))
                return null;

            // The template's host is used unless the tool is set to keep it.
            bool hostFromTemplate = !sessionToolConnection.Tools.KeepTemplateHost;
            var template = Kernel.TemplateService.FindTemplate(sessionToolConnection.Tools.TemplateID,false);

            if (template == null)
                return null;

            // From here on, the parameter refers to the template's clone, not the tool connection
            // that was passed in.
            sessionToolConnection = template.Clone (false, false);
            // Username, domain and password flags are off, so credentials come only from
            // PrepareCredentials below.
            Kernel.TemplateService.ApplySpecificSettingsToTemplate(
                        sessionToolConnection, session, hostFromTemplate,
                        applyCustomImage: true,
                        applyName: true,
                        applyGroup: true,
                        applyUsername: false, applyDomain: false, applyPassword: false,
                        applyVPN: true,
                        applyInformation: true
                    );

            CredentialResolveParameters credentialResolveParameters = new CredentialResolveParameters
            {
                ApplicationContext = PamAvailableApplicationContext.Session
            };
            if (!SessionToolManager.PrepareCredentials(sessionToolConnection,null, ConnectionUserNameFormat.Undefined, string.Empty,
                SessionToolsPrepareCredentialsContext.SessionConnectionUIOnly,false,
                credentialResolveParameters))
                return null; //operation aborted

            Kernel.ActionService.OpenConnection(sessionToolConnection, new OpenConnectionParameter(OpenConnectionMode.Default));

            return null;
        }
    }
}
