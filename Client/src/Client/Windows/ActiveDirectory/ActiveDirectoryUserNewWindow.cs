/*
 * Creates a new Active Directory user under a given organizational unit. On opening, it reads the
 * forest's partitions to fill the UPN suffix list and the NetBIOS domain name. On OK it checks the
 * full name and sAMAccountName, then adds the user entry. When a password was typed, it also sets
 * unicodePwd and clears the disabled bit of userAccountControl after reading the entry back. Each
 * step stops at the first LDAP failure and shows an error message.
 */
using System;
using System.Linq;
using System.Text;

using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryUserNewWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtFullName;
        [UI] private readonly Entry txtUPNLogonName;
        [UI] private readonly ComboBox cbUPNDomain;
        [UI] private readonly ListStore storeUPNDomain;
        [UI] private readonly Entry txtSamDomainName;
        [UI] private readonly Entry txtSamAccountName;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordbuttonBox frePasswordTextBox;

        private readonly LDAPConnection ldapConnection;
        private readonly string parentOU;

        public ActiveDirectoryUserNewWindow(string parentOU, LDAPConnection ldapConnection) : this(parentOU, ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        private ActiveDirectoryUserNewWindow(string parentOU, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject("ActiveDirectoryUserNewWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.ldapConnection = ldapConnection;
            this.parentOU = parentOU;

            this.frePasswordTextBox = new PasswordbuttonBox(builder.GetRawOwnedObject("boxPasswordButtons"), builder.GetRawOwnedObject("butPasswordVisibility"), builder.GetRawOwnedObject("butPasswordGenerator"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), this.frePasswordTextBox);

            this.LoadDomains();
        }

        /// <summary>
        /// Keeps the text after the first '=' in each comma-separated part and joins the parts with
        /// dots, e.g. "DC=corp,DC=local" becomes "corp.local", the form compared against dnsRoot
        /// below.
        /// </summary>
        private static string ConvertToCanonicalName(string dn)
        {
            return string.Join(".", dn.Split(',').Select(t => t[(t.IndexOf('=') + 1)..]));
        }

        private void LoadDomains()
        {
            // A presence filter on objectClass matches every object under CN=Partitions; the
            // search returns at most 100 results and requests only three attributes.
            LDAPFilter groupFilter = new LDAPFilter { FilterType = LDAPFilterType.Present, AttributeName = "objectClass" };
            string defaultNamingContext = ConvertToCanonicalName(this.ldapConnection.DefaultNamingContext);
            string partitionsDN = $"CN=Partitions,{this.ldapConnection.ConfigurationNamingContext}";
            LDAPSearchResults ldapSearchResults = this.ldapConnection.Search(partitionsDN, LDAPScope.Subtree, groupFilter, null, 100, new[] { "uPNSuffixes", "nETBIOSName", "dnsRoot" }, true);

            this.storeUPNDomain.Clear();
            // Entries with a NetBIOS name are domain partitions. Their dnsRoot is offered as a UPN
            // domain, and the one equal to the default naming context also fills the NetBIOS
            // domain field. Every other entry contributes all of its uPNSuffixes values.
            foreach (var ldapEntry in ldapSearchResults.Entries)
            {
                var ldapNETBIOSName = ldapEntry.Properties["nETBIOSName"][0];
                if (!string.IsNullOrEmpty(ldapNETBIOSName.StringValue))
                {
                    var ldapDnsRoot = ldapEntry.Properties["dnsRoot"][0];
                    if (ldapDnsRoot.StringValue == defaultNamingContext)
                    {
                        this.txtSamDomainName.Text = ldapNETBIOSName.StringValue;
                    }

                    if (!string.IsNullOrEmpty(ldapDnsRoot.StringValue))
                    {
                        this.storeUPNDomain.AppendValues(ldapDnsRoot.StringValue);
                    }
                }
                else
                {
                    foreach (var ldapUpnSuffix in ldapEntry.Properties["uPNSuffixes"])
                    {
                        this.storeUPNDomain.AppendValues(ldapUpnSuffix.StringValue);
                    }
                }
            }

            // The first suffix is preselected so a UPN can be built without the user picking one;
            // with no entries the combo stays empty.
            if (this.storeUPNDomain.GetIterFirst(out var iter))
            {
                this.cbUPNDomain.SetActiveIter(iter);
            }
        }

        private void SaveModification()
        {
            UIManager.ShowWaitProgress(MsgResources.Saving);

            try
            {
                string displayName = this.txtFullName.Text;
                // The display name is split on single spaces: the first word becomes givenName,
                // the last sn, and the second-to-last initials. Example: "Ann Marie Lee" gives
                // Ann, Marie, Lee; "Ann Lee" gives no initials; "Ann" gives only givenName; for
                // "Ann B C Lee" the word "B" is not stored.
                string[] displayNameSplitted = displayName.Split(' ');
                string firstName = displayNameSplitted[0];
                string middleName = displayNameSplitted.Length > 2 ? displayNameSplitted[^2] : string.Empty;
                string lastName = displayNameSplitted.Length > 1 ? displayNameSplitted[^1] : string.Empty;

                // The CN value is escaped because the full name may contain characters that are
                // special in a DN.
                LDAPEntry ldapEntry = new LDAPEntry
                {
                    DistinguishedName = $"CN={ActiveDirectoryHelper.EscapeDNValue(displayName)},{this.parentOU}"
                };
                ldapEntry.Properties["objectClass"].Value = new[] { "top", "person", "organizationalPerson", "user" };
                ldapEntry.Properties["sAMAccountName"].Value = this.txtSamAccountName.Text;
                ldapEntry.Properties["displayName"].Value = displayName;
                // userPrincipalName is set only when a logon name was typed, as logon@selected
                // suffix.
                if (!string.IsNullOrEmpty(this.txtUPNLogonName.Text))
                {
                    string fqdn = $"{this.txtUPNLogonName.Text}@{this.cbUPNDomain.GetSelectedValue<string>(0)}";
                    ldapEntry.Properties["userPrincipalName"].Value = fqdn;
                }

                if (!string.IsNullOrEmpty(firstName))
                {
                    ldapEntry.Properties["givenName"].Value = firstName;
                }

                if (!string.IsNullOrEmpty(lastName))
                {
                    ldapEntry.Properties["sn"].Value = lastName;
                }

                if (!string.IsNullOrEmpty(middleName))
                {
                    ldapEntry.Properties["initials"].Value = middleName;
                }

                // An existing entry with the same DN gets its own message instead of the generic
                // LDAP error.
                LDAPResult ldapResult = this.ldapConnection.AddEntry(ldapEntry);
                if (ldapResult.ResultCode == (int)LDAPResultCode.EntryAlreadyExist)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserAlreadyExists);
                    return;
                }
                if (ldapResult.ResultCode != (int)LDAPResultCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                    return;
                }

                // Without a password, the account is left as the server created it.
                if (!string.IsNullOrEmpty(this.txtPassword.Password))
                {
                    // The server expects unicodePwd as the password wrapped in double quotes and
                    // encoded as UTF-16LE, which Encoding.Unicode produces. This happens after the
                    // add, so a rejected password leaves the user created without one.
                    var password = string.Format("\"{0}\"", this.txtPassword.Password);
                    var passwordBytes = Encoding.Unicode.GetBytes(password);
                    LDAPModification activeDirectoryModification = new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "unicodePwd", ValueBytes = passwordBytes };
                    ldapResult = this.ldapConnection.ModifyEntry(ldapEntry.DistinguishedName, new[] { activeDirectoryModification });
                    if (ldapResult.ResultCode != (int)LDAPResultCode.Success)
                    {
                        ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                        return;
                    }

                    // The entry is read again to get the userAccountControl value the server
                    // assigned on creation.
                    ldapEntry = this.ldapConnection.GetEntry(ldapEntry.DistinguishedName);
                    var originalUserAccountControl = uint.Parse(ldapEntry.Properties["userAccountControl"][0].StringValue);
                    uint userAccountControl = uint.Parse(ldapEntry.Properties["userAccountControl"][0].StringValue);
                    // Only the disabled bit is cleared, and the replace is sent only if that bit
                    // was set, so an already enabled account costs no extra request.
                    userAccountControl &= ~LDAPEntry.AccountDisabled;
                    if (originalUserAccountControl != userAccountControl)
                    {
                        activeDirectoryModification = new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "userAccountControl", Values = new[] { userAccountControl.ToString() } };
                        ldapResult = this.ldapConnection.ModifyEntry(ldapEntry.DistinguishedName, new[] { activeDirectoryModification });
                        if (ldapResult.ResultCode != (int)LDAPResultCode.Success)
                        {
                            ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                            return;
                        }
                    }
                }

                UIManager.ShowMessage(MsgResources.TheUserHasBeenSuccessfullyCreated);
            }
            catch (Exception exception)
            {
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured + "\n" + exception.Message);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        private void OnUPNLogonNameChange(object sender, System.EventArgs args)
        {
            // sAMAccountName mirrors every edit of the UPN logon name, overwriting any value typed
            // into it directly.
            this.txtSamAccountName.Text = this.txtUPNLogonName.Text;
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtFullName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheFullNameIsRequired, this.txtFullName);
                return;
            }

            if (string.IsNullOrEmpty(this.txtSamAccountName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheSamAccountNameIsRequired, this.txtSamAccountName);
                return;
            }

            // Respond(Ok) follows whatever the save did, since SaveModification reports its own
            // errors and returns no result.
            SaveModification();

            this.Respond(ResponseType.Ok);
        }
    }
}
