/*
 * Edits the location part of a connection's meta information: site, floor, room, rack, blade, rack
 * unit and blade details. LoadView builds these controls on a grid and ties them to the model with
 * Cocoa bindings, and each one is enabled only while isEditable is true. The site text field binds
 * to this controller's own site property rather than straight to the model, so typing a site
 * clears the stored site link ID. The add button opens a contact browser limited to site contacts,
 * and picking one writes both the site name and its link ID.
 */
using System;
using System.Linq;

using AppKit;

using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Foundation;

using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.UIGrid;

using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionMetaInfoLocationViewController : BaseConnectionMetaInfoController
    {
        public ConnectionMetaInfoLocationViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoLocationViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// A model is assigned only when one is passed and ConnectionModel is still null after the
        /// base constructor, so a model that is already set is kept.
        /// </summary>
        public ConnectionMetaInfoLocationViewController(ConnectionEngine engine, ConnectionModel model = null)
            : base(engine)
        {
            if (model != null && ConnectionModel == null)
            {
                ConnectionModel = model;
            }
        }

        /// <summary>
        /// Exported as the KVC key "site" so the site text field can bind to it. The getter returns
        /// an empty string when either the model or its meta information is null, but the setter
        /// reads both without a null check.
        /// </summary>
        [Export("site")]
        private string Site
        {
            get
            {
                return ConnectionModel?.MetaInformation?.Site ?? string.Empty;
            }
            set
            {
                // The change notifications let bound observers see writes made from code, such as
                // a pick in ChooseSite, not only edits typed into the field.
                WillChangeValue("site");
                ConnectionModel.MetaInformation.Site = value;
                DidChangeValue("site");

                // Clearing the link ID means any edit to the site text detaches it from a linked
                // site contact.
                ConnectionModel.MetaInformation.SiteLinkID = string.Empty;
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var uiGrid = new UIGrid.UIGrid(Class.Name);

            var box = uiGrid.CreateBox(false);

            var bindingOptions = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var txtSite = new UITextFieldCell(129)
            {
                RightPadding = 1
            };
            // Bound to self.site rather than to the model path so that edits go through the Site
            // setter and its link-ID reset; the other location fields bind directly.
            txtSite.NativeTextField.Bind("value", this, "self.site", bindingOptions);
            txtSite.NativeControl.Bind("enabled", this, "isEditable");

            var btnAssignSite = new UIButtonCell(NSImage.ImageNamed(NSImageName.AddTemplate), true);
            btnAssignSite.NativeButton.Bind("enabled", this, "isEditable");

            // Both the subscribe and unsubscribe actions are passed, so the handler can be
            // detached again as well as attached.
            EventSubscriptionHandler.RegisterEventHandler(ChooseSite, handler => btnAssignSite.NativeButton.Activated += handler, handler => btnAssignSite.NativeButton.Activated -= handler);

            var txtFloor = new UITextFieldCell(150);
            txtFloor.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.floor", bindingOptions);
            txtFloor.NativeTextField.Bind("enabled", this, "isEditable");

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblSite, 100, true),
                txtSite,
                btnAssignSite,
                new UILabelCell(UIResources.lblFloor, 100, true),
                txtFloor);

            var txtRoom = new UITextFieldCell(150);
            txtRoom.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.room", bindingOptions);
            txtRoom.NativeTextField.Bind("enabled", this, "isEditable");

            // Spacers of width 100 and 150 leave the left columns of this row empty, so Room and
            // its field sit on the right beside nothing.
            box.CreateStandardRow(
                new UISpaceCell(100),
                new UISpaceCell(150),
                new UILabelCell(UIResources.lblRoom, 100, true),
                txtRoom);

            var txtRack = new UITextFieldCell(150);
            txtRack.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.rack", bindingOptions);
            txtRack.NativeTextField.Bind("enabled", this, "isEditable");

            var txtBlade = new UITextFieldCell(150);
            txtBlade.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.blade", bindingOptions);
            txtBlade.NativeTextField.Bind("enabled", this, "isEditable");

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblRack, 100, true),
                txtRack,
                new UILabelCell(UIResources.lblBlade, 100, true),
                txtBlade);

            var txtRackUnit = new UITextFieldCell(150);
            txtRackUnit.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.rackUnit", bindingOptions);
            txtRackUnit.NativeTextField.Bind("enabled", this, "isEditable");

            var txtBladeDetails = new UITextFieldCell(150);
            txtBladeDetails.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.bladeDetails", bindingOptions);
            txtBladeDetails.NativeTextField.Bind("enabled", this, "isEditable");

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblRackUnit, 100, true),
                txtRackUnit,
                new UILabelCell(UIResources.lblBladeDetails, 100, true),
                txtBladeDetails);

            uiGrid.EmbedUnder(View, null);
        }

        private void ChooseSite(object sender, EventArgs e)
        {
            // Operator precedence matters here, so each branch applies the site-type filter; the
            // non-global branch combines contacts from the current UI engine with the
            // global contacts.
            var connections = (GlobalConnectionManager.IsCurrent) ? EngineCurrencyManager.GlobalEngine.FindConnections(ConnectionContent.Contact)
                    .Where(c => c.MetaInformation.ContactType == ContactConnectionType.Site).ToArray()
                : EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Contact)
                    .Concat(EngineCurrencyManager.GlobalEngine.GlobalContacts)
                    .Where(c => c.MetaInformation.ContactType == ContactConnectionType.Site).ToArray();

            var site = ActionManager.BrowseContacts(connections);

            // A null result from the browser leaves both the site and its link ID unchanged.
            if (site == null)
            {
                return;
            }

            // Order matters here. Assigning Site clears SiteLinkID, so the ID must be written
            // afterwards or the link would be lost. For example, picking a site contact first sets
            // Site to its name and the ID to empty, and then sets the ID to that contact's ID.
            Site = site.Name;
            ConnectionModel.MetaInformation.SiteLinkID = site.ID.ToString();
        }
    }
}
