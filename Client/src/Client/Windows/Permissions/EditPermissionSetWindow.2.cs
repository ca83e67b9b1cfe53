/*
 * Hosts a PermissionSetDetailsView in a modal dialog to create or edit a PermissionSet. The view
 * reports edits through ControlStatesCallback, which decides again whether OK is enabled. On OK,
 * Save checks the view, refuses a new set whose name is already taken, and lets the view write its
 * values into CurrentPermissionSet, the object the caller supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Permissions
{
    
    public class EditPermissionSetWindow : BaseModalDialog
    {
        /// <summary>
        /// Read only by the duplicate-name check for new sets; a null list counts as having no
        /// existing sets.
        /// </summary>
        private readonly List<PermissionSet> existingPermissionSets;
        private readonly bool isNew;

        #region Builder Controls

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Box internalBox;
        [Builder.Object] private readonly Label lblTitle;

        #endregion
        
        private readonly PermissionSetDetailsView permissionSetDetailsView;


        public EditPermissionSetWindow(
            PermissionSet permissionSet,
            List<PermissionSet> existingPermissionSets,
            bool isNew
        ) : this(permissionSet, existingPermissionSets, isNew, BuilderHelper.CreateBuilder()) { }

        private EditPermissionSetWindow(PermissionSet permissionSet, List<PermissionSet> existingPermissionSets, bool isNew, Builder builder) : base(
            builder.GetRawOwnedObject("EditPermissionSetWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.CurrentPermissionSet = permissionSet;
            this.existingPermissionSets = existingPermissionSets;
            this.isNew = isNew;
            
            this.permissionSetDetailsView = new PermissionSetDetailsView(this.CurrentPermissionSet, false) { Visible = true };
            this.permissionSetDetailsView.ControlStatesCallback += this.SetControlState;

            this.internalBox.Add(this.permissionSetDetailsView);

            // Options are loaded into the view only for an existing set; for a new set nothing is
            // loaded here.
            if (!this.isNew)
            {
                this.permissionSetDetailsView.LoadOptions(this.CurrentPermissionSet);
            }
            
            this.CustomTranslate();
            
            // Runs once after loading so OK starts in the state the view reports, before any
            // callback has fired.
            this.SetControlState();
        }

        public PermissionSet CurrentPermissionSet { get; }
        
        #region Methods

        private void CustomTranslate()
        {
            if (this.isNew)
            {
                this.lblTitle.Text = UIResources.gbAddPermissionSet;
            }
        }

        private void SetControlState()
        {
            this.butOk.Sensitive = this.permissionSetDetailsView.CanSave();
        }

        /// <summary>
        /// Returns true only when the view allows saving, the name check passes and
        /// SaveToPermissionSet itself reports success.
        /// </summary>
        private bool Save()
        {
            if (!this.permissionSetDetailsView.CanSave())
            {
                return false;
            }

            // The name check ignores case and runs only for new sets. With an existing set named
            // Admins, a new set named admins is refused. An existing set is not checked here when
            // it is renamed.
            if ((this.existingPermissionSets?.Count(p => string.Equals(p.Name, this.permissionSetDetailsView.PermissionSetName, StringComparison.OrdinalIgnoreCase)) ?? 0) > 0 && this.isNew)
            {
                UIManager.ShowErrorMessage(MsgResources.ThisNameAlreadyExists);

                return false;
            }

            return this.permissionSetDetailsView.SaveToPermissionSet(this.CurrentPermissionSet);
        }
        
        #endregion

        #region Control Events

        /// <summary>
        /// When Save returns false the dialog stays open, so the user can correct the input.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (!this.Save())
            {
                return;
            }
            
            this.Hide();
            this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
