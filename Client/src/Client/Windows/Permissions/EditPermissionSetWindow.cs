/*
 * Wraps a PermissionSetDetailsView in a modal dialog that edits a given PermissionSet in place.
 * The view reports changes through ControlStatesCallback, which re-evaluates whether OK is
 * enabled. On OK, Save checks the view again and rejects a new set whose name matches an existing
 * one, ignoring case. Only then does it write the view's values into CurrentPermissionSet and
 * answer Ok.
 */
using System.Collections.Generic;
using System.Linq;

using Gtk;

using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Permissions
{
    public class EditPermissionSetWindow : BaseModalDialog
    {
#pragma warning disable CS0649

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Box internalBox;
        [Builder.Object] private readonly Label lblTitle;

        private readonly List<PermissionSet> existingPermissionSets;
        private readonly bool isNew;
        private readonly PermissionSetDetailsView permissionSetDetailsView;
        
#pragma warning restore CS0649

        public EditPermissionSetWindow(PermissionSet permissionSet, List<PermissionSet> existingPermissionSets, bool isNew) : this(permissionSet, existingPermissionSets, isNew, BuilderHelper.CreateBuilder())
        {
        }

        private EditPermissionSetWindow(PermissionSet permissionSet, List<PermissionSet> existingPermissionSets, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("EditPermissionSetWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            CurrentPermissionSet = permissionSet;
            this.existingPermissionSets = existingPermissionSets;
            this.isNew = isNew;

            // The view is built with the set, but the set's options are loaded into it only when
            // editing an existing set.
            permissionSetDetailsView = new PermissionSetDetailsView(CurrentPermissionSet, false) { Visible = true };
            permissionSetDetailsView.ControlStatesCallback += SetControlState;
            internalBox.Add(permissionSetDetailsView);

            if (!this.isNew)
            {
                permissionSetDetailsView.LoadOptions(CurrentPermissionSet);
            }

            CustomTranslate();
            // Run once after construction so OK starts in the correct state before any edit fires
            // the callback.
            SetControlState();
        }

        public PermissionSet CurrentPermissionSet { get; }

        private void CustomTranslate()
        {
            if (isNew)
            {
                lblTitle.Text = UIResources.gbAddPermissionSet;
            }
        }

        private void SetControlState()
        {
            butOk.Sensitive = permissionSetDetailsView.CanSave();
        }

        private bool Save()
        {
            if (!permissionSetDetailsView.CanSave())
            {
                return false;
            }

            // The duplicate check applies only to new sets, and a null list skips it because a
            // null count compares as false. Example: with an existing set named "Admins", a new
            // set named "admins" is refused.
            if (this.existingPermissionSets?.Count(p => string.Equals(p.Name, permissionSetDetailsView.PermissionSetName, System.StringComparison.OrdinalIgnoreCase)) > 0 && this.isNew)
            {
                UIManager.ShowErrorMessage(MsgResources.ThisNameAlreadyExists);
                return false;
            }

            // The result of SaveToPermissionSet decides whether the dialog closes.
            return permissionSetDetailsView.SaveToPermissionSet(CurrentPermissionSet);
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            // On any failed check the dialog stays open so the user can correct the input.
            if (!Save())
            {
                return;
            }

            Hide();
            Respond(ResponseType.Ok);
        }
    }
}
