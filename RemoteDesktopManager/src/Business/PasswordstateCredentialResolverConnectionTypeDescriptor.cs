/*
 * Lets a user choose a Passwordstate password list and a password inside it as a dynamic
 * credential value. BrowseDynamicValue works on a copy of the credentials made by Clone and opens
 * a PasswordstateReader over that copy. It may prompt first for a list and then for a password,
 * writing each chosen ID onto the copy. It then reads both back through the reader to build the
 * result. A cancelled prompt, a reader that still asks to prompt, or a lookup that finds nothing
 * all end with an unsuccessful result.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordstateCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public static readonly string ApplicationName = "Passwordstate";

        public PasswordstateCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_Passwordstate, CredentialResolverConnectionType.Passwordstate, SvgNames.Passwordstate)
        {
        }

        public override CredentialCategory Category { get { return CredentialCategory.PasswordManager; } }

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // With no credentials entry there is nothing to browse.
            if (credentials == null)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            CredentialsConnection clonedCredentialsConnectionCredentials = credentials.Credentials.Clone();
            // The reader is disposed whatever way the method returns, including the early returns
            // on cancel.
            using (PasswordstateReader passwordstateReader = new PasswordstateReader(clonedCredentialsConnectionCredentials))
            {
                // The list prompt runs when the credentials always prompt or when the reader says
                // the list must be prompted for.
                if (clonedCredentialsConnectionCredentials.PromptForCredential || passwordstateReader.PromptForPasswordList)
                {
                    try
                    {
                        // Cancelling this dialog throws UserCancelConnectionException, which is
                        // turned into a failed result.
                        clonedCredentialsConnectionCredentials.PasswordstatePasswordListID = CredentialPasswordstateResolver.PromptForPasswordList(clonedCredentialsConnectionCredentials);
                    }
                    catch (UserCancelConnectionException)
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }

                    // If the reader itself asked for the list prompt, the method ends here without
                    // a result, even after a list was chosen.
                    if (passwordstateReader.PromptForPasswordList)
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }

                    // After a new list is chosen, the password ID is set to -1. This is the value
                    // SupportCredentialDynamicValue checks for, so a password from the earlier
                    // list is not kept.
                    clonedCredentialsConnectionCredentials.PasswordstatePasswordID = -1;
                }

                // The password prompt follows the same rules as the list prompt. Cancelling it, or
                // the reader having asked for it, ends with no result.
                if (clonedCredentialsConnectionCredentials.PromptForCredential || passwordstateReader.PromptForPassword)
                {
                    try
                    {
                        clonedCredentialsConnectionCredentials.PasswordstatePasswordID = CredentialPasswordstateResolver.PromptForPassword(clonedCredentialsConnectionCredentials);
                    }
                    catch (UserCancelConnectionException)
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }

                    if (passwordstateReader.PromptForPassword)
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }

                // Both items are looked up by the IDs now on the copy. If either comes back null,
                // the result is unsuccessful.
                RDMPasswordList passwordList = passwordstateReader.GetPasswordList(clonedCredentialsConnectionCredentials.PasswordstatePasswordListID);
                RDMPassword password = passwordstateReader.GetPassword(clonedCredentialsConnectionCredentials.PasswordstatePasswordID);

                if (passwordList == null || password == null)
                {
                    LogManager.LogDebug("Password list or Password is null", DebugLevel.Debug);
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                // The name joins the list and password names with a backslash. The value joins
                // their IDs with a pipe. List "Servers" with ID 5 and password "admin" with ID 42
                // give "Servers\admin" and "5|42".
                string entryName = string.Format("{0}\\{1}", passwordList.Name, password.Name);
                string entryValue = string.Format("{0}|{1}", passwordList.PasswordListID, password.PasswordID);

                return new CredentialDynamicParameterBrowseResult(true, entryValue, entryName);
            }
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new PasswordstateInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPasswordstateResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Supported when the credentials prompt each time, or when either the list ID or the
            // password ID is -1.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Passwordstate &&
                   (connection.Credentials.PromptForCredential || connection.Credentials.PasswordstatePasswordListID == -1 || connection.Credentials.PasswordstatePasswordID == -1);
        }
    }
}
