/*
 * Contact tab of the connection meta-information editor. Its actions read
 * ConnectionModel.ContactInformation: picking another contact entry, starting a Skype call,
 * sending an e-mail, opening the website, showing a map, and viewing or editing the contact's
 * credentials. Each action returns early when there is no contact information, and the Skype,
 * e-mail and website actions also stop when their field is empty. On OK, the stored contact link
 * ID is kept only in Dynamic contact mode.
 */
using System;
using AppKit;
using Foundation;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoContactViewController")]
    public class ConnectionMetaInfoContactViewController : BaseConnectionMetaInfoController
    {
        #region Variables
        /// <summary>
        /// Backing field for the ocContact outlet; this class never sets its content and only
        /// disposes it in ReleaseDesignerOutlets.
        /// </summary>
        private NSObjectController _ocContact;
        #endregion

        #region Constructors
        public ConnectionMetaInfoContactViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoContactViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionMetaInfoContactViewController()
            : base("ConnectionMetaInfoContactView")
        {
        }
        #endregion

        #region Properties
        [Outlet]
        NSObjectController ocContact
        {
            get { return _ocContact; }
            set { _ocContact = value; }
        }

        public new ConnectionMetaInfoContactView View => (ConnectionMetaInfoContactView)base.View;
        #endregion

        #region Events
        /// <summary>
        /// Does not call the base implementation and always returns true, so this page never blocks
        /// the OK click.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Any mode other than Dynamic clears ContactLinkID to an empty string, so only Dynamic
            // mode keeps a link to another entry.
            if (ConnectionModel.Connection.MetaInformation.ContactMode != ContactMode.Dynamic)
            {
                ConnectionModel.Connection.MetaInformation.ContactLinkID = string.Empty;
            }

            return true;
        }
        #endregion

        #region Actions
        [Action("butBrowseContacts:")]
        private void butBrowseContactsClick(NSObject sender)
        {
            // The picker is offered the connections wrapped by ContactEntries. A null result
            // leaves the current ContactEntry unchanged; otherwise the selection is wrapped in a
            // new ConnectionModel.
            var entry = ConnectionModel.ContactEntries.Select(x => x.Connection).ToArray();
            var result = Kernel.UIService.ShowSelectEntry(entry, false);

            if (result != null)
            {
                ConnectionModel.ContactEntry = new ConnectionModel(result);
            }
        }

        /// <summary>
        /// Uses the contact's e-mail address as the Skype target; there is no separate Skype field.
        /// </summary>
        [Action("butCallSkypeClick:")]
        private void butCallSkypeClick(NSObject sender)
        {
            if (ConnectionModel.ContactInformation == null || string.IsNullOrEmpty(ConnectionModel.ContactInformation.MetaInformation.Email))
            {
                return;
            }

            BusinessHelper.Skype(ConnectionModel.ContactInformation.MetaInformation.Email);
        }

        [Action("butCredentialsClick:")]
        private void butCredentialsClick(NSObject sender)
        {
            if (ConnectionModel.ContactInformation == null) return;

            // Copies the contact's credentials into a CredentialInfo that EditContactCredentials
            // works on, instead of handing it the meta information directly.
            var info = new CredentialInfo() { UserName = ConnectionModel.ContactInformation.MetaInformation.ContactUsername, Domain = ConnectionModel.ContactInformation.MetaInformation.ContactDomain, Password = ConnectionModel.ContactInformation.MetaInformation.ContactPassword };

            // The dialog is read-only when the page is not editable or the contact mode is
            // Dynamic.
            ContactTypeManager.EditContactCredentials(info, IsEditable == false || ConnectionModel.Connection.MetaInformation.ContactMode == ContactMode.Dynamic);

            // Values are copied back only when the page is editable and the mode is not Dynamic,
            // which is exactly when the dialog was editable; a read-only dialog therefore never
            // writes back.
            if (IsEditable)
            {
                if (ConnectionModel.Connection.MetaInformation.ContactMode != ContactMode.Dynamic)
                {
                    ConnectionModel.ContactInformation.MetaInformation.ContactUsername = info.UserName;
                    ConnectionModel.ContactInformation.MetaInformation.ContactDomain = info.Domain;
                    ConnectionModel.ContactInformation.MetaInformation.ContactPassword = info.Password;
                }
            }
        }

        [Action("butEmailContactClick:")]
        private void butEmailContactClick(NSObject sender)
        {
            if (ConnectionModel.ContactInformation == null || string.IsNullOrEmpty(ConnectionModel.ContactInformation.MetaInformation.Email))
            {
                return;
            }

            // The subject and body come from the default mail options, with variables replaced
            // against the contact's connection. A log entry with the address is written after the
            // mail call.
            BusinessHelper.MailTo(ConnectionModel.ContactInformation.MetaInformation.Email,
                                  VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, false, false, ConnectionModel.ContactInformation.Connection),
                                  VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, false, false, ConnectionModel.ContactInformation.Connection));

            LogManager.LogConnectionInformation(ConnectionModel.ContactInformation.Connection, string.Format(BusinessResources.LogMessage_EmailCreatedForX, ConnectionModel.ContactInformation.MetaInformation.Email));

        }

        [Action("butOpenWebsiteClick:")]
        private void butOpenWebsiteClick(NSObject sender)
        {
            if (ConnectionModel.ContactInformation == null || string.IsNullOrEmpty(ConnectionModel.ContactInformation.MetaInformation.Website))
            {
                return;
            }

            TrackingManager.OpenUrl(ConnectionModel.ContactInformation.MetaInformation.Website);
        }

        [Action("butViewMapClick:")]
        private void butViewMapClick(NSObject sender)
        {
            // Only a missing contact stops this action; address, zip code and city are passed even
            // if some of them are empty.
            if (ConnectionModel.ContactInformation == null)
            {
                return;
            }

            BusinessHelper.OpenMap(ConnectionModel.ContactInformation.MetaInformation.Address, ConnectionModel.ContactInformation.MetaInformation.ZipCode, ConnectionModel.ContactInformation.MetaInformation.City);
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
            if (ocContact != null)
            {
                ocContact.Dispose();
                ocContact = null;
            }
        }
    }
}
