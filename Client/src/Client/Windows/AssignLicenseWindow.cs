/*
 * A modal dialog for entering a contact name, a description and a license key, which the caller
 * reads back through the public properties after the user confirms. The constructor loads the
 * layout, binds fields and handlers, wraps the combo box's text entry in a masked password entry
 * with a reveal button, and fills the combo with the given license ahead of the shared list.
 * SetControlStates enables OK only when a name is present and opens the license combo only while
 * the key is revealed. Browse replaces both the shown name and ContactID with a picked contact.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class AssignLicenseWindow : BaseModalDialog
    {
        /// <summary>
        /// Creates the builder and passes it to the private constructor, which needs it both to
        /// bind fields and to look up the reveal button.
        /// </summary>
        public AssignLicenseWindow(string[] globalLicenses, string contactID = "", string name = "", string license = "", string description = "") : this(globalLicenses, contactID, name, license, description, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AssignLicenseWindow.cs"))
        {
        }

        private AssignLicenseWindow(string[] globalLicenses, string contactID, string name, string license, string description, Builder builder) : base(builder.GetRawOwnedObject("AssignLicenseWindow"))
        {
            // Fills the [UI] fields and binds handlers such as OnNameChange and OnOk by name, so
            // it must run before any field below is used.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The password entry wraps the same native entry as the combo's text box through its
            // handle, so ContactLicense sees whatever is typed or picked; toggling the reveal
            // button reruns SetControlStates.
            txtLicense = new PasswordEntry(cbLicense.Entry.OwnedHandle, new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealLicense")));
            txtLicense.IsVisibilityChanged += o => SetControlStates();

            ContactID = contactID;
            txtName.Text = name;
            txtDescription.Buffer.Text = description;
            txtLicense.Password = license;

            // The given license is listed first and selected by the predicate: license "A" with
            // globals ["B","C"] gives A, B, C with A chosen; an empty license is not added.
            var licenses = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrEmpty(license))
            {
                licenses.Add(license);
            }
            licenses.AddRange(globalLicenses);
            cbLicense.PopulateFromList(licenses, value => value == license);

            SetControlStates();
        }


        #region Properties

        /// <summary>
        /// Starts as the value passed in and changes only when Browse picks an entry; typing a name
        /// by hand leaves it unchanged.
        /// </summary>
        public string ContactID { get; private set; }

        public string ContactLicense => cbLicense.Entry.Text;

        public string ContactName => txtName.Text;

        public string Description => txtDescription.Buffer.Text;

        #endregion


        #region Private Methods

        /// <summary>
        /// While the license is masked, both the combo and its dropdown button are disabled;
        /// revealing it turns both on.
        /// </summary>
        private void SetControlStates()
        {
            butOk.Sensitive = !string.IsNullOrEmpty(txtName.Text);
            cbLicense.Sensitive = txtLicense.Visibility;
            cbLicense.ButtonSensitivity = txtLicense.Visibility ? SensitivityType.Auto : SensitivityType.Off;
        }

        #endregion


        #region Event Handlers

        private void OnNameChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // Offers this data source's contacts followed by the global ones; a cancelled pick
            // returns null and leaves name and ID as they were.
            var entry = UIManager.ShowSelectEntry(Engine, Engine.FindConnections(ConnectionContent.Contact).Concat(Engine.GlobalEngine.GlobalContacts).ToArray(), UIResources.gbContactList);
            if (entry == null)
            {
                return;
            }

            // The displayed name is formatted from the picked ID rather than copied from the
            // entry.
            txtName.Text = ContactTypeManager.FormatContactName(Engine, entry.ID.ToString());
            ContactID = entry.ID.ToString();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Mirrors the disabled OK button; Respond is issued before Hide, so the caller gets Ok
            // and can still read the properties from the hidden dialog.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        #endregion


        #region UIElements

#pragma warning disable 649
        [UI] private readonly Image imgHeader;

        [UI] private readonly Entry txtName;
        [UI] private readonly TextView txtDescription;
        private readonly PasswordEntry txtLicense;

        [UI] private readonly ComboBox cbLicense;
        [UI] private readonly ListStore storeLicense;

        [UI] private readonly Button butBrowse;

        [UI] private readonly Button butOk;
#pragma warning restore 649

        #endregion
    }
}
