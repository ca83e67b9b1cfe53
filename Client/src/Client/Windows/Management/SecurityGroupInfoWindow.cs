/*
 * Dialog that shows a security group's ID, name and description and, on OK, writes the edited name
 * and description back into the given GroupInfoEntity. ValidateData requires a name and asks
 * GroupInfoManager whether a duplicate exists before anything is written. A failed check shows a
 * message and keeps the dialog open. The manager is used here only for that duplicate check; the
 * caller holds the same entity and sees the changes.
 */
namespace Client.Windows.Management {
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Helpers;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gdk;
    using GLib;
    using Gtk;
    using System;
    using UI = Gtk.Builder.ObjectAttribute;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
    
    
    public class SecurityGroupInfoWindow : BaseModalDialog {
        
        [UI] private readonly Gtk.Entry txtID = null;
        
        [UI] private readonly Gtk.Entry txtName = null;
        
        [UI] private readonly Gtk.TextView txtDescription = null;

        private readonly GroupInfoEntity groupInfo;
        private readonly ISecurityManager manager;

        public SecurityGroupInfoWindow(ISecurityManager manager, GroupInfoEntity groupInfo) : 
            this(manager, groupInfo, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityGroupInfoWindow(ISecurityManager manager, GroupInfoEntity groupInfo, Gtk.Builder builder) : 
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.groupInfo = groupInfo;
            this.manager = manager;

            this.LoadGroupInfoSettings();
        }

        private void LoadGroupInfoSettings()
        {
            // The ID is shown in upper case, and ValidateData parses this text back into a Guid.
            this.txtID.Text = this.groupInfo.ID.ToString().ToUpperInvariant();
            this.txtName.Text = this.groupInfo.Name;
            this.txtDescription.Buffer.Text = this.groupInfo.Description;
        }

        private bool ValidateData()
        {
            if (string.IsNullOrEmpty(this.txtName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheGroupNameIsRequired);
                return false;
            }

            // The name is checked together with this group's ID, parsed back from the read-out
            // field, and the manager.
            if (GroupInfoManager.DuplicateExists(txtName.Text, new Guid(this.txtID.Text), this.manager))
            {
                UIManager.ShowValidationMessage(MsgResources.TheGroupAlreadyExists);
                return false;
            }

            return true;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!ValidateData()) return;

            this.groupInfo.Name = this.txtName.Text;
            // The description is capped at 200 characters: a 250-character text keeps only its
            // first 200.
            this.groupInfo.Description = this.txtDescription.Buffer.Text.Length <= 200
                ? this.txtDescription.Buffer.Text
                : this.txtDescription.Buffer.Text.Substring(0, 200);
            
            // Responds only after validation, so the entity is already updated when the caller
            // sees Ok.
            this.Respond(ResponseType.Ok);
        }
    }
}
