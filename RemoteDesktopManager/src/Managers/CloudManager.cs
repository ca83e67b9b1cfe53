/*
 * Keeps the session with the cloud web API and sends support, error and schema messages to it. One
 * lazily created web client, the logged-in flag and the last login result are static state shared
 * by every method, so login, logout and sending all act on the same client. Each send method
 * follows the same path: read the keyboard modifiers, prefill an EmailInfo from saved options,
 * show a dialog, save the contact fields the user confirmed, build header and product text, then
 * call the web client under a wait cursor. Holding Control skips the dialog, and for support and
 * schema messages it copies the text to the clipboard instead of sending it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class CloudManager 
    {
        public const string DefaultServer = "https://cloud.vendor.example";
        public const string DEFAULT_SERVER = "https://cloud.vendor.example";

        public static bool DisableGoOfflineFromLucidLogin;
        /// <summary>
        /// True only when the machine counts as a development computer and the configured URL
        /// contains the staging host or "localhost"; on any other machine the URL alone never turns
        /// staging on.
        /// </summary>
        public static bool IsStaging => SystemManager.IsDevelopmentComputer &&
                                        (OptionManager.Options.RDMOUrl.Contains("cloud-staging.vendor.example") ||
                                         OptionManager.Options.RDMOUrl.Contains("localhost"));

        /// <summary>
        /// Adapter through which the web client calls back into this static class: the server is
        /// read from options, and login and logoff are routed to Login and Logout, with only
        /// resetCredentials passed on.
        /// </summary>
        public class CloudManagerWrapper : ICloudDataSource
        {
            string ICloudDataSource.Server
            {
                get => CloudManager.Server;
            }

            public bool RequiresCloudAuthentication => true;
            void ICloudDataSource.Login()
            {
                // Both flags false: no forced sign-in prompt.
                CloudManager.Login(false, false);
            }

            void ICloudDataSource.Logoff(bool resetCredentials, bool applicationClosing)
            {
                CloudManager.Logout(resetCredentials);
            }
        }

        /// <summary>
        /// The context a WebAuthentication signs in with: the identity service of the cloud server in use.
        /// </summary>
        public static Business.WebAuthentication.DaldevelAuthenticationContext CreateAuthenticationContext() => new Business.WebAuthentication.DaldevelAuthenticationContext { UseStaging = IsStaging };

        /// <summary>
        /// As CreateAuthenticationContext, for silent operations only: no sign-in window.
        /// </summary>
        public static Business.WebAuthentication.DaldevelAuthenticationContext CreateAuthenticationContextWindowless() => new Business.WebAuthentication.DaldevelAuthenticationContext { UseStaging = IsStaging, Windowless = true };

        /// <summary>
        /// The user name is set through the initializer, after the client is constructed with its
        /// data source.
        /// </summary>
        public static RDMOWebApiClient CreateWebClient(ICloudDataSource dataSource, string userName) => new RDMOWebApiClient(dataSource) {InitialUserName = userName}; 
        
        /// <summary>
        /// Holds the result of the most recent GetLoginInfo call, failed ones included; each login
        /// attempt overwrites it.
        /// </summary>
        private static RDMOLoginEntity loginInfo;
        private static RDMOWebApiClient webProxy;
        /// <summary>
        /// Read by LoggedPassword and set to null by Logout when reset is requested.
        /// </summary>
        private static SecureString previousPassword;

        /// <summary>
        /// Set by Login and Logout; the public setter lets other code change it too.
        /// </summary>
        public static bool IsLogged { get; set; }

        public static RDMOWebApiClient WebProxy
        {
            // Created on first access with a wrapper and the user name saved at that moment.
            // Nothing in this class assigns the field again, so later changes to RDMOUserName do
            // not reach InitialUserName, and Logout resets this same instance rather than
            // replacing it.
            get => webProxy ?? (webProxy = CreateWebClient(new CloudManagerWrapper(), OptionManager.Options.RDMOUserName));
        }
        

        public static string LoggedPassword
        {
            // Gives a value only while IsLogged is true; otherwise null.
            get => IsLogged ? previousPassword.FromSecureString() : null;
        }
        public static string LoggedUserName
        {
            get => IsLogged ? OptionManager.Options.RDMOUserName : null;
        }
        
        /// <summary>
        /// Read from options on every call, so a changed URL takes effect at once for the wrapper
        /// and for IsStaging.
        /// </summary>
        public static string Server => OptionManager.Options.RDMOUrl;

        /// <summary>
        /// Escapes the message to HTML inside a pre block, then builds the header lines: data
        /// source type (only when a data source is open), running architecture (only when known),
        /// culture and OS. Because the wrapping makes the string non-empty, the separator line and
        /// the body are always appended. Example: an open data source, architecture "64-bit" and
        /// culture en-US give "Data source type: …", "Running architecture: 64-bit", "Culture:
        /// en-US", "OS: …", a blank line, the line of equals signs, a blank line, then the pre
        /// block.
        /// </summary>
        public static string BuildSendMessage(string message)
        {
            message = $"<pre>{Environment.NewLine}{message.StringToHtml()}{Environment.NewLine}</pre>";

            string header = string.Empty;
            if (ConnectionManager.DataSource != null)
            {
                header = $"Data source type: {ConnectionManager.DataSource.DataSourceType}{Environment.NewLine}";
            }

            header += (string.IsNullOrEmpty(SystemManager.RunningArchitectureBit) ? string.Empty : $"Running architecture: {SystemManager.RunningArchitectureBit}{Environment.NewLine}") +
                      $"Culture: {System.Windows.Forms.Application.CurrentCulture.Name}{Environment.NewLine}" +
                      $"OS: {SystemService.OSInfo}";

            if (!string.IsNullOrEmpty(message))
            {
                header = $"{header}{Environment.NewLine}{Environment.NewLine}==============================================={Environment.NewLine}{Environment.NewLine}{message}";
            }

            return header;
        }

        /// <summary>
        /// Tries to log in only when not already logged. The main form's control states are
        /// refreshed on both success paths, but not when login fails. A
        /// UserCancelConnectionException from GetLoginInfo passes through to the caller.
        /// </summary>
        public static bool EnsureLogged(bool forcePromptLucid = false)
        {
            if (!IsLogged)
            {
                if (!Login(forcePromptLucid, false))
                {
                    return false;
                }
            }

            UIService.FrmMain.SetControlStates();
            return true;
        }

        /// <summary>
        /// Each flag adds at most one attachment, and empty content is skipped. Any exception is
        /// logged at debug level and the list built so far is returned, so a failing diagnostic
        /// report still leaves the data source attachment in place.
        /// </summary>
        public static List<RDMOEmailAttachment> GenerateTicketAttachments(bool generateDataSource, bool generateDiagnostic)
        {
            List<RDMOEmailAttachment> attachments = new List<RDMOEmailAttachment>();
            try
            {
                if (generateDataSource)
                {
                    string content = DataSourceInformationManager.Export(ConnectionManager.DataSource);

                    if (!string.IsNullOrEmpty(content))
                    {
                        byte[] bytes = StringUtils.ToBytes(content);
                        attachments.Add(new RDMOEmailAttachment { Name = "Information.html", Bytes = bytes });
                    }
                }

                if (generateDiagnostic)
                {
                    string content = DiagnosticService.CreateDiagnosticReport();
                    if (!string.IsNullOrEmpty(content))
                    {
                        byte[] bytes = StringUtils.ToBytes(content);
                        attachments.Add(new RDMOEmailAttachment { Name = "Diagnostics.txt", Bytes = bytes });
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            return attachments;
        }

        /// <summary>
        /// Calls the web client directly, with no check of IsLogged.
        /// </summary>
        public static AccountInfoEntity GetAccountInfo()
        {
            return WebProxy.GetAccountInfo();
        }

        /// <summary>
        /// When no user name is saved, the user is prompted. A null answer means the prompt was
        /// cancelled and raises UserCancelConnectionException; any other answer is stored in
        /// options before the login request is sent.
        /// </summary>
        public static RDMOLoginEntity GetLoginInfo(bool forcePromptLucid, bool isFirstLogin)
        {
            if (string.IsNullOrWhiteSpace(OptionManager.Options.RDMOUserName))
            {
                OptionManager.Options.RDMOUserName = UIService.ShowLoginUsername(UIResources.lblDaldevelAccount);
                if (OptionManager.Options.RDMOUserName == null)
                {
                    throw new UserCancelConnectionException();
                }
            }

            return WebProxy.Login(OptionManager.Options.RDMOUserName, forcePromptLucid, UIResources.lblApplication, "");
        }

        /// <summary>
        /// Returns at once when already logged, so no second request is made. A null login result
        /// is treated as Error. Only Success sets IsLogged; every other result clears it and writes
        /// a debug log entry.
        /// </summary>
        public static bool Login(bool forcePromptLucid, bool isFirstLogin)
        {
            if (IsLogged)
            {
                return true;
            }

            loginInfo = GetLoginInfo(forcePromptLucid, isFirstLogin);

            RDMOLoginResult result = RDMOLoginResult.Error;

            if (loginInfo != null)
            {
                result = loginInfo.Result;
            }


            if (result == RDMOLoginResult.Success)
            {
                IsLogged = true;
                return true;
            }
            else
            {
                IsLogged = false;
                LogManager.LogDebug("error: RDMOManager.Login");
                return false;
            }
        }

        /// <summary>
        /// The server logout and the client reset run only while logged, and the flag is cleared
        /// before them. The stored password is cleared whenever reset is true, whether logged or
        /// not.
        /// </summary>
        public static void Logout(bool reset)
        {
            if (IsLogged)
            {
                IsLogged = false;
                webProxy.Logout();
                webProxy.ResetWebClient();
            }

            if (reset)
            {
                previousPassword = null;
            }
        }

        /// <summary>
        /// With the dialog shown, the user's choices decide the attachments and the subject is
        /// prefixed. Example: subject "Bug" and dialog subject "Crash" give "RDM Bug - Crash".
        /// </summary>
        public static bool OpenTicket(string subject)
        {
            bool show = !IsControlDown();

            EmailInfo emailInfo = null;
            List<RDMOEmailAttachment> attachments;
            if (show)
            {
                emailInfo = GetEmailInfo();
                if (!OpenTicket(ref emailInfo, out attachments)) { return false; }
            }
            else { attachments = GenerateTicketAttachments(true, true); }

            using (new WaitCursor())
            {
                if (emailInfo == null) { return false; }

                string productSubjectPrefix = "RDM";

                subject = productSubjectPrefix + " " + subject + " - " + emailInfo.Subject;
                WebProxy.SendSupportMessage(emailInfo.CompanyName, emailInfo.Email, subject, emailInfo.Message, string.Empty, string.Empty, attachments);
            }
            return true;
        }

        /// <summary>
        /// When the architecture is unknown, it defaults to " 32-bit" in the product text. A call
        /// passing only content and xml binds to the two-parameter overload below, since C# prefers
        /// the candidate that needs no default arguments.
        /// </summary>
        public static bool SendErrorMessage(string content, string xml, RDMOEmailAttachment[] attachments = null)
        {
            EmailInfo emailInfo = GetEmailInfo();
            if (!ShowSendError(ref emailInfo)) { return false; }

            string finalContent = ErrorManager.GetErrorReportContent(content, OptionManager.Options.ErrorIncludeDiagnostic, xml);

            string architecture = SystemManager.RunningArchitectureBit;
            if (string.IsNullOrEmpty(architecture)) { architecture = " 32-bit"; }
            else { architecture = " " + architecture; }

            string trialDisplay = string.Empty;
            if (RegistrationManager.IsTrial)
            {
                trialDisplay = "  (TRIAL)";
            }

            string productInfo = GetProductInfo(architecture, trialDisplay);

            WebProxy.SendErrorMessage(emailInfo.CompanyName, emailInfo.Email, emailInfo.Message, finalContent, productInfo, attachments);
            return true;
        }

        /// <summary>
        /// Shift removes one exact collation element from the XML before anything else. Control
        /// skips the dialog and copies the formatted XML to the clipboard instead of sending it.
        /// </summary>
        public static bool SendSchemaMessage(string xml, string body = null)
        {
            bool show = !IsControlDown();

            if (IsShiftDown())
            {
                // Exact text match only: the same element with another collation value or other
                // spacing is left in place.
                xml = xml.Replace("<Collation>Latin1_General_CI_AS</Collation>", string.Empty);
            }

            EmailInfo emailInfo = null;
            if (show)
            {
                emailInfo = GetEmailInfo();
                if (!ShowSendSchema(ref emailInfo, body)) { return false; }
            }

            using (new WaitCursor())
            {
                string finalMessage = xml;
                // Re-indents the XML; a parse exception is swallowed, so malformed XML goes on
                // exactly as it was passed in.
                try { finalMessage = XDocument.Parse(xml).ToString(); }
                catch { }

                if (!show)
                {
                    ClipboardManager.SetText(finalMessage);
                    // Returns false after copying, so callers treat the clipboard path as "not
                    // sent".
                    return false;
                }

                finalMessage = $"<pre>{Environment.NewLine}{finalMessage.StringToHtml()}{Environment.NewLine}</pre>";

                string architecture = SystemManager.RunningArchitectureBit;
                if (!string.IsNullOrEmpty(architecture))
                {
                    architecture = " " + architecture;
                }

                // Plain text with a newline, unlike GetProductInfo, which uses an HTML line break.
                string productInfo = ApplicationManager.ApplicationName + Environment.NewLine + "Version: " + SystemManager.AssemblyVersion + architecture;

                // Builds the same header as BuildSendMessage, here around the already escaped
                // schema.
                string header = string.Empty;
                if (ConnectionManager.DataSource != null)
                {
                    header = $"Data source type: {ConnectionManager.DataSource.DataSourceType}{Environment.NewLine}";
                }

                header += (string.IsNullOrEmpty(SystemManager.RunningArchitectureBit) ? string.Empty : $"Running architecture: {SystemManager.RunningArchitectureBit}{Environment.NewLine}") +
                          $"Culture: {System.Windows.Forms.Application.CurrentCulture.Name}{Environment.NewLine}" +
                          $"OS: {SystemService.OSInfo}";

                if (!string.IsNullOrEmpty(finalMessage))
                {
                    header = $"{header}{Environment.NewLine}{Environment.NewLine}==============================================={Environment.NewLine}{Environment.NewLine}{finalMessage}";
                }

                string subject = ApplicationManager.ApplicationName + " - Database Schema";

                // The schema header goes in the fifth argument, and no attachments are sent.
                WebProxy.SendSupportMessage(emailInfo.CompanyName, emailInfo.Email, subject, emailInfo.Message, header, productInfo, null);
            }
            return true;
        }

        /// <summary>
        /// Holding Control copies the raw message to the clipboard and returns false without any
        /// dialog. When includeInfo is true, caller attachments are appended after the generated
        /// ones. When it is false, the caller's list is sent as given and the generated list is
        /// dropped.
        /// </summary>
        public static bool SendSupportMessage(string subject, string message, bool includeInfo = true, List<RDMOEmailAttachment> attachments = null)
        {
            if (IsControlDown()) { ClipboardManager.SetText(message); return false; }

            EmailInfo emailInfo = GetEmailInfo();
            List<RDMOEmailAttachment> generateAttachments;
            if (!ShowSendSupport(ref emailInfo, includeInfo, message, out generateAttachments)) return false;

            if (includeInfo)
            {
                if (attachments != null && attachments.Count > 0)
                {
                    foreach (RDMOEmailAttachment attachment in attachments)
                    {
                        generateAttachments.Add(attachment);
                    }
                }
                attachments = generateAttachments;
            }

            using (new WaitCursor())
            {
                string header = BuildSendMessage(message);

                string architecture = SystemManager.RunningArchitectureBit;
                if (!string.IsNullOrEmpty(architecture)) { architecture = " " + architecture; }
                string productInfo = ApplicationManager.ApplicationName + Environment.NewLine + "Version: " + SystemManager.AssemblyVersion + architecture;

                // An empty subject becomes "Support" and then "<application name> - Support".
                if (string.IsNullOrEmpty(subject)) { subject = "Support"; }

                subject = ApplicationManager.ApplicationName + " - " + subject;

                WebProxy.SendSupportMessage(emailInfo.CompanyName, emailInfo.Email, subject, emailInfo.Message, header, productInfo, attachments);
            }
            return true;
        }

        /// <summary>
        /// Starts from the contact fields saved in options. When logged, the email is replaced by
        /// the account user name and locked. Otherwise an empty saved email falls back to
        /// RDMOUserName, which may itself be empty. An empty saved name falls back to
        /// Environment.UserDomainName.
        /// </summary>
        private static EmailInfo GetEmailInfo()
        {
            EmailInfo emailInfo = new EmailInfo
            {
                Email = OptionManager.Options.ErrorEmail,
                CompanyName = OptionManager.Options.ErrorCompany,
                Name = OptionManager.Options.ErrorName,
            };

            if (IsLogged)
            {
                emailInfo.Email = LoggedUserName;
                emailInfo.LockedEmail = true;
            }
            else if (string.IsNullOrEmpty(OptionManager.Options.ErrorEmail))
            {
                emailInfo.Email = OptionManager.Options.RDMOUserName;
            }

            if (string.IsNullOrEmpty(OptionManager.Options.ErrorName))
            {
                emailInfo.Name = Environment.UserDomainName;
            }
            return emailInfo;
        }

        /// <summary>
        /// Uses ApplicationService for the name, not ApplicationManager as the schema and support
        /// paths do. Example: architecture " 64-bit" and a trial give "&lt;name&gt;
        /// Linux&lt;br/&gt;Version: &lt;assembly version&gt; 64-bit  (TRIAL)".
        /// </summary>
        private static string GetProductInfo(string architecture, string trial)
        {
            string productName = ApplicationService.ApplicationName;

            return $"{productName} Linux<br/>Version: {SystemManager.AssemblyVersion}{architecture}{trial}";
        }

        /// <summary>
        /// Reads the modifier state from the default GDK keymap at the moment of the call, so the
        /// key must be held down when the action runs.
        /// </summary>
        private static bool IsControlDown()
        {
            return (Gdk.Keymap.Default.ModifierState & (uint)Gdk.ModifierType.ControlMask) != 0;
        }

        private static bool IsShiftDown()
        {
            return (Gdk.Keymap.Default.ModifierState & (uint)Gdk.ModifierType.ShiftMask) != 0;
        }
        /// <summary>
        /// Only an explicit true for Canceled counts as cancel. Attachments follow the checkboxes
        /// in the dialog, and company and email are saved, but the name is not.
        /// </summary>
        private static bool OpenTicket(ref EmailInfo emailInfo, out List<RDMOEmailAttachment> attachments)
        {
            var result = UIService.ShowRDMOSendSupportMessageView(emailInfo, true);
            if (result.Canceled == true)
            {
                attachments = null;
                return false;
            }

            emailInfo = result.EmailInfo;
            attachments = GenerateTicketAttachments(result.SendDataSourceInfo, result.SendDiagnostic);


            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// A null dialog result means cancel. Company, email and name are all saved before the
        /// message is sent.
        /// </summary>
        private static bool ShowSendError(ref EmailInfo emailInfo)
        {
            EmailInfo result = UIService.ShowRDMOSendErrorMessageView(emailInfo);
            if (result == null)
                return false;

            emailInfo = result;

            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.Options.ErrorName = emailInfo.Name;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// Sends no attachments, and the architecture stays empty when it is unknown.
        /// </summary>
        public static bool SendErrorMessage(string content, string xml)
        {
            EmailInfo emailInfo = GetEmailInfo();
            if (!ShowSendError(ref emailInfo)) { return false; }

            string finalContent = ErrorManager.GetErrorReportContent(content, OptionManager.Options.ErrorIncludeDiagnostic, xml);

            string architecture = SystemManager.RunningArchitectureBit;
            if (!string.IsNullOrEmpty(architecture))
            {
                architecture = " " + architecture;
            }

            string trialDisplay = string.Empty;
            if (RegistrationManager.IsTrial)
            {
                trialDisplay = "  (TRIAL)";
            }

            string productInfo = GetProductInfo(architecture, trialDisplay);

            WebProxy.SendErrorMessage(emailInfo.CompanyName, emailInfo.Email, emailInfo.Message, finalContent, productInfo, null);
            return true;
        }

        /// <summary>
        /// The body is passed through to the dialog. Only company and email are saved.
        /// </summary>
        private static bool ShowSendSchema(ref EmailInfo emailInfo, string body)
        {
            EmailInfo result = UIService.ShowRDMOSendDBSchemaMessageView(emailInfo, body);
            if (result == null)
                return false;

            emailInfo = result;

            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// Same steps as the private OpenTicket, except that includeInfo is passed through to the
        /// dialog.
        /// </summary>
        private static bool ShowSendSupport(ref EmailInfo emailInfo, bool includeInfo, string message, out List<RDMOEmailAttachment> attachments)
        {
            var result = UIService.ShowRDMOSendSupportMessageView(emailInfo, includeInfo);
            if (result.Canceled == true)
            {
                attachments = null;
                return false;
            }

            emailInfo = result.EmailInfo;
            attachments = GenerateTicketAttachments(result.SendDataSourceInfo, result.SendDiagnostic);


            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }
    }
}
