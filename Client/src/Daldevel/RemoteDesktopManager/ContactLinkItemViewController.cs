/*
 * Shows a contact-link dialog: a header above a grid with a caption field and a contact field,
 * plus an add button that opens the contact browser. Both text fields bind continuously to this
 * controller's exported caption and contactName properties. Each of those setters re-checks the
 * dialog's OK button, which is enabled only when both values are non-empty. ContactID holds the
 * chosen contact's ID: typing a contact name clears it, and only a pick from the browser fills it.
 */
using System;

using AppKit;

using Client;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Foundation;

using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class ContactLinkItemViewController : BaseViewController
    {
        private string caption;
        private string contactName;

        public ContactLinkItemViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ContactLinkItemViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ContactLinkItemViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        [Export("caption")]
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                WillChangeValue("caption");
                caption = value;
                DidChangeValue("caption");

                VerifyIfOkButtonEnabled();
            }
        }

        /// <summary>
        /// Not exported, so no control binds to it. It is set only from code and is empty after any
        /// change to ContactName.
        /// </summary>
        public string ContactID { get; set; }

        [Export("contactName")]
        public string ContactName
        {
            get
            {
                return contactName;
            }
            set
            {
                WillChangeValue("contactName");
                contactName = value;
                DidChangeValue("contactName");
                // Resetting the ID means a typed name no longer points at a chosen contact.
                ContactID = string.Empty;

                VerifyIfOkButtonEnabled();
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var header = new HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.lblContact;
            header.Image = ImageResources.ContactDefaultLarge;
            header.EmbedUnder(View);

            var uiGrid = new UIGrid.UIGrid(Class.Name);

            var box = uiGrid.CreateBox(false);
            var textFieldcell = new UITextFieldCell(250);
            textFieldcell.NativeTextField.Bind("value", this, "self.caption", new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });
            box.CreateStandardRow(
                new UILabelCell(UIResources.lblCaption, 150, true),
                textFieldcell);

            var txtLinkItemTo = new UITextFieldCell(250);
            txtLinkItemTo.NativeTextField.Bind("value", this, "self.contactName", new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });
            txtLinkItemTo.RightPadding = 1;
            var linkItemTobutton = new UIButtonCell(NSImage.ImageNamed(NSImageName.AddTemplate), true);
            EventSubscriptionHandler.RegisterEventHandler(butContact_Click, eventHandler => linkItemTobutton.NativeButton.Activated += eventHandler, eventHandler => linkItemTobutton.NativeButton.Activated -= eventHandler);

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblContact, 150, true),
                txtLinkItemTo,
                linkItemTobutton);

            uiGrid.EmbedUnder(View, header);
            var size = uiGrid.GetMinimumSize();
            // The preferred size is the grid's minimum size plus fixed margins; a 300 by 200
            // minimum gives 320 by 275.
            View.PreferredSize = new CGSize(size.Width + 20, size.Height + 75);
            // Sets the OK button for the starting values, so with both fields empty it starts
            // disabled.
            VerifyIfOkButtonEnabled();
        }

        private void butContact_Click(object sender, EventArgs e)
        {
            var contacts = ActionManager.BrowseContacts();
            if (contacts == null)
            {
                return;
            }
            ContactName = contacts.Name;
            // The ID is written after ContactName because that setter clears ContactID.
            ContactID = contacts.ID.ToString();
        }

        private void VerifyIfOkButtonEnabled()
        {
            // Without a DialogHost this check does nothing. With one, a caption of "Support" and
            // an empty contact name still leave OK disabled.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(caption) && !string.IsNullOrEmpty(contactName);
            }
        }
    }
}
