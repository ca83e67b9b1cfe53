/*
 * A view controller for assigning a license to a contact. It holds the contact's ID, name, license
 * and description in properties exported to Objective-C key-value coding, and raises change
 * notifications whenever they are set. The contact can be filled in from a contact picker, and two
 * license rows can have their visibility swapped.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class AssignLicenseViewController : BaseViewController
    {
        /// <summary>
        /// Exported under a key so that bindings can read and write it, and each setter wraps the
        /// assignment in WillChangeValue/DidChangeValue.
        /// </summary>
        [Export("contactDescription")]
        public string ContactDescription
        {
            get => description;
            set
            {
                WillChangeValue("description");
                description = value;
                DidChangeValue("description");
            }
        }

        [Export("contactID")]
        public string ContactID
        {
            get => id;
            set
            {
                WillChangeValue("description");
                id = value;
                DidChangeValue("description");
            }
        }

        [Export("contactLicense")]
        public string ContactLicense
        {
            get => license;
            set
            {
                WillChangeValue("license");
                license = value;
                DidChangeValue("license");
            }
        }

        [Export("contactName")]
        public string ContactName
        {
            get => contactName;
            set
            {
                WillChangeValue("contactName");
                contactName = value;
                DidChangeValue("contactName");
            }
        }
        
        /// <summary>
        /// A read-only list of license strings exposed to bindings, assigned once in the
        /// constructor.
        /// </summary>
        [Export("globalLicenses")]
        private string[] GlobalLicenses { get; }

        private const float BUTTON_WIDTH = 20f;
        private const int TEXTFIELD_WIDTH = 320;
        private const int TEXTVIEW_HEIGHT = 200;

        private readonly bool canEditName;
        private string contactName;
        private string description;
        private UIRow hiddenLicenseRow;
        private string id;
        private string license;
        private UIRow showLicenseRow;

        public AssignLicenseViewController(string[] globalLicenses, string id = "", string name = "", string license = "", string description = "")
        {
            GlobalLicenses = globalLicenses;
            this.id = id;
            // The name is editable only when no contact ID was supplied (null or empty). Passing
            // an existing ID locks the name.
            canEditName = string.IsNullOrEmpty(id);
            contactName = name;
            this.license = license;
            this.description = description;
        }

        private void BrowseContact(object sender, EventArgs e)
        {
            // Opens the contact browser with no preselection. A null result means nothing was
            // picked, and the current values stay unchanged.
            var connection = ActionManager.BrowseContacts(null);
            if (connection is null)
            {
                return;
            }

            // Assigned through the properties rather than the fields so that the change
            // notifications reach any bound controls.
            ContactID = connection.ID.ToString();
            ContactName = connection.Name;
        }

        /// <summary>
        /// Flips both rows together. If one starts visible and the other hidden, exactly one of
        /// them shows after each toggle.
        /// </summary>
        private void ToggleLicense(object sender, EventArgs e)
        {
            hiddenLicenseRow.Visible = !hiddenLicenseRow.Visible;
            showLicenseRow.Visible = !showLicenseRow.Visible;
        }
    }
}
