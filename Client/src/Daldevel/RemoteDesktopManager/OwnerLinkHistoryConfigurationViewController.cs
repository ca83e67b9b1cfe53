/*
 * Holds a ContactLinkHistory, creating an empty one when none is passed, together with a contact
 * name exposed for KVO. Any change to the name through its setter clears the history's contact
 * link ID. BrowseContact sets the name from the picked contact first and then restores the ID.
 */
using System;

using AppKit;

using Client;

using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class OwnerLinkHistoryConfigurationViewController : BaseViewController
    {
        private const float BUTTON_WIDTH = 20.0F;
        private const int LABEL_WIDTH = 100;
        private const int TEXTFIELD_WIDTH = 320;

        private string contactName;

        private UITextFieldCell contactTextfield;
        private UITextFieldCell descriptionTextField;

        private UIDatePickerCell endDate;

        public OwnerLinkHistoryConfigurationViewController(ConnectionEngine engine, ContactLinkHistory contact = null)
            : base(engine)
        {
            if (contact == null)
            {
                this.Contact = new ContactLinkHistory();
            }
            else
            {
                this.Contact = contact;
            }
        }

        /// <summary>
        /// Getter-only, so this instance, passed in or created, stays the same for the controller's
        /// lifetime.
        /// </summary>
        public ContactLinkHistory Contact { get; }

        [Export("contactName")]
        private string ContactName
        {
            get
            {
                return contactName;
            }

            set
            {
                WillChangeValue("contactName");
                contactName = value;
                // ContactChange runs between the change notifications and clears ContactLinkID, so
                // observers see the new name with the link already reset.
                ContactChange();
                DidChangeValue("contactName");
            }
        }

        private void BrowseContact(object sender, EventArgs e)
        {
            var resultContact = ActionManager.BrowseContacts();
            if (resultContact == null)
            {
                return;
            }

            ContactName = resultContact.Name;
            // Written after ContactName, whose setter would otherwise blank this ID.
            Contact.ContactLinkID = resultContact.ID.ToString();
        }

        private void ContactChange()
        {
            Contact.ContactLinkID = string.Empty;
        }
    }
}
