/*
 * Shows a modal dialog that collects a contact name, a description and a license key, where the
 * key is picked from or typed into a combo box whose text field is masked like a password. The
 * constructor fills the controls from its arguments and offers the given license first, followed
 * by the global licenses. SetControlStates enables OK only once a name is entered, and lets the
 * license combo be used only while the key is revealed. Browse lets the user pick a contact, which
 * fills the name and ContactID. After an OK response, the caller reads the entered values from the
 * public properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources.EntriesDataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows
{
    public class AssignLicenseWindow : BaseModalDialog
    {
        [UI]
        private readonly Image imgHeader = null;
        [UI]
        private readonly Entry txtName = null;
        [UI]
        private readonly TextView txtDescription = null;

        [UI]
        private readonly ComboBox cbLicense = null;

        [UI] 
        private readonly ListStore storeLicense = null;

        [UI]
        private readonly Button butBrowse = null;

        [UI] 
        private readonly Button butOk = null;

        private readonly PasswordEntry txtLicense;

        /// <summary>
        /// Loads the dialog layout through a builder and hands it to the private constructor; every
        /// optional argument defaults to an empty string.
        /// </summary>
        public AssignLicenseWindow(string[] globalLicenses, string contactID = "", string name = "", string license = "", string description = "") : this(globalLicenses, contactID, name, license, description, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AssignLicenseWindow.cs"))
        {
        }

        private AssignLicenseWindow(string[] globalLicenses, string contactID, string name, string license, string description, Builder builder) : base(builder.GetRawOwnedObject("AssignLicenseWindow"))
        {
            // Autoconnect binds the [UI] fields, which start as null, and wires the handlers, so
            // it must run before any control is touched below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Wraps the combo's own text entry so the key is masked, with a reveal button; each
            // reveal or hide re-runs SetControlStates to lock or unlock the combo.
            txtLicense = new PasswordEntry(cbLicense.Entry.OwnedHandle, new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealLicense")));
            txtLicense.IsVisibilityChanged += o => SetControlStates();

            ContactID = contactID;
            txtName.Text = name;
            txtDescription.Buffer.Text = description;
            txtLicense.Password = license;

            // The current license goes first so it is offered even when it is not among the global
            // ones; a license that is also global appears twice.
            var licenses = new List<string>();
            if (!string.IsNullOrEmpty(license))
                licenses.Add(license);

            licenses.AddRange(globalLicenses);

            // Selects the list item equal to the current license, so the combo opens on the key
            // the contact already has.
            cbLicense.PopulateFromList(licenses, value => value == license);

            SetControlStates();
        }

        public string ContactID { get; private set; }
        /// <summary>
        /// Reads the combo entry's text, the same widget txtLicense masks, so it returns a chosen
        /// or hand-typed key alike.
        /// </summary>
        public string ContactLicense => cbLicense.Entry.Text;
        public string ContactName => txtName.Text;
        public string Description => txtDescription.Buffer.Text;

        private void SetControlStates()
        {
            butOk.Sensitive = !string.IsNullOrEmpty(txtName.Text);
            // While the key is masked the combo and its drop-down button are disabled, so the
            // hidden value cannot be changed blind.
            cbLicense.Sensitive = txtLicense.Visibility;
            cbLicense.ButtonSensitivity = txtLicense.Visibility ? SensitivityType.Auto : SensitivityType.Off;
        }

        private void OnNameChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // Candidates are the current engine's contact connections plus the global contacts; a
            // null result means nothing was picked, and the fields stay as they were.
            var connections = UIManager.ShowSelectEntry(EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Contact).Concat(EngineCurrencyManager.GlobalEngine.GlobalContacts).ToArray(), UIResources.gbContactList);

            if (connections is null)
                return;

            txtName.Text = ContactTypeManager.FormatContactName(connections.ID.ToString());
            ContactID = connections.ID.ToString();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Repeats the name check from SetControlStates, so the dialog never closes with Ok and
            // an empty name.
            if (string.IsNullOrEmpty(txtName.Text))
                return;
 
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
