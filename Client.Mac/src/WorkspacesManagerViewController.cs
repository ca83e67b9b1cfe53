/*
 * Lists the stored workspaces in an array controller (acWorkspaces) and lets the user open, edit
 * or delete them, with a separate EmbeddedOneDriveView shell declared alongside. AwakeFromNib sets
 * up the header, a code-built open button and the action bar buttons, binds each button's enabled
 * state to the array controller's selection, then fills the list. Edit and delete go through
 * WorkspaceManager and then rebuild the list with LocalLoad, so the shown items always come from
 * storage. Opening stores the chosen workspace in Workspace and, when hosted in a dialog, closes
 * it with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;
using Client.Helpers;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WorkspacesManagerViewController")]
    public partial class WorkspacesManagerViewController : BaseViewController
    {
        /// <summary>
        /// Built in code rather than in the nib and handed to the dialog host through
        /// AdditionalDialogControls; activating it opens the selected workspace.
        /// </summary>
        readonly NSButton _DummyDefaultButton = new NSButton();
        private NSButton btnEdit, btnDelete;

        public WorkspacesManagerViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public WorkspacesManagerViewController(NSCoder coder) : base(coder) { }
        public WorkspacesManagerViewController() : base("WorkspacesManagerViewController", NSBundle.MainBundle)
        {
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] { _DummyDefaultButton };
            }
        }

        #region Overhide Properties

        public new WorkspacesManagerView View
        {
            get { return (WorkspacesManagerView)base.View; }
        }

        /// <summary>
        /// Null until OnOpenSelectedWorkspace sets it from the selected model.
        /// </summary>
        public Workspace Workspace { get; private set; }

        #endregion

        #region Public Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The controller can run without a dialog host, so the Close/hidden Cancel setup only
            // applies when one exists.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }
            
            hvHeaderView.Image = ImageResources.RibbonLayoutLarge;
            hvHeaderView.Title = UIResources.FrmWorkspacesManager_WizardTitle;

            _DummyDefaultButton.Title = UIResources.butOpen;
            _DummyDefaultButton.BezelStyle = NSBezelStyle.Rounded;
            _DummyDefaultButton.SetButtonType(NSButtonType.MomentaryPushIn);

            _DummyDefaultButton.Activated += OnOpenSelectedWorkspace;
            // Enabled follows selectedObjects as converted by HasSingleSelectionTransformer; edit
            // uses the same transformer, while delete uses HasSelectionTransformer because it
            // handles several items.
            _DummyDefaultButton.Bind(AppkitConstants.NSValueTransformerBindingEnabled, acWorkspaces, "selectedObjects", Foundation.NSDictionary.FromObjectAndKey(new HasSingleSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
                
            btnEdit = abActions.AddActionButton(OnEditWorkspace, NSImage.ImageNamed(MacImageResource.Edit), UIResources.butEdit);
            btnEdit.Bind(AppkitConstants.NSValueTransformerBindingEnabled, acWorkspaces, "selectedObjects", Foundation.NSDictionary.FromObjectAndKey(new HasSingleSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            btnDelete = abActions.AddActionButton(OnDeleteWorkspace, NSImage.ImageNamed(MacImageResource.Delete), UIResources.butRemove);
            btnDelete.Bind(AppkitConstants.NSValueTransformerBindingEnabled, acWorkspaces, "selectedObjects", Foundation.NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            
            // Runs after the bindings are in place so the buttons pick up the initial (empty)
            // selection state.
            LocalLoad();
        }

        #endregion

        #region HandleAction

        void OnEditWorkspace(object sender, EventArgs e)
        {
            // Only the first selected object is edited, even if several are selected.
            var model = acWorkspaces.SelectedObjects.Length > 0 ? acWorkspaces.SelectedObjects[0] as WorkspaceModel : null;

            if (model == null)
                return;

            if (model.Workspace == null)
                return;

            // The editor receives this same Workspace object, so its name is captured before the
            // sheet to detect a rename afterwards.
            var oldName = model.Workspace.Name;

            if (DialogHelper.RunSheetForController(new WorkspaceEditorViewController(model.Workspace), View.Window) == System.Windows.Forms.DialogResult.OK)
            {
                // The flag is true when the name is unchanged. For a rename from "A" to "B",
                // SaveWorkspace gets false, and only if it returns true is "A" deleted, so a
                // failed save keeps the old entry.
                if (WorkspaceManager.SaveWorkspace(model.Workspace, oldName == model.Workspace.Name))
                {
                    if (oldName != model.Workspace.Name)
                        WorkspaceManager.DeleteWorkspace(oldName);
                }
            }

            // Reloads even after Cancel so the list matches what is stored.
            LocalLoad();
        }

        void OnOpenSelectedWorkspace(object sender, EventArgs e)
        {
            var model = (acWorkspaces.SelectedObjects.Length > 0 ? acWorkspaces.SelectedObjects[0] as WorkspaceModel : null) as WorkspaceModel;
            if (model == null)
                return;

            Workspace = model.Workspace;

            if(DialogHost != null)
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        void OnDeleteWorkspace(object sender, EventArgs e)
        {
            // Lazy query, evaluated again by Count and by the foreach; entries that are not
            // WorkspaceModel become null.
            var model = from wks in acWorkspaces.SelectedObjects select wks as WorkspaceModel;

            var count = model.Count();

            // With several items, one confirmation covers all of them; declining returns before
            // anything is deleted.
            if (count > 1)
                if (!Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXSelectedWorkspaces, count), false))
                    return;

            foreach (var item in model)
            {
                // With exactly one item, the prompt names that workspace; declining returns
                // without reloading the list.
                if (count == 1)
                    if (!Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXWorkspace, item.Name), false))
                        return;

                if (item == null)
                    continue;

                if (item.Workspace == null)
                    continue;

                WorkspaceManager.DeleteWorkspace(item.Workspace.Name);
            }

            LocalLoad();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Discards every current entry and wraps each stored Workspace in a fresh WorkspaceModel,
        /// so earlier model objects are not reused.
        /// </summary>
        void LocalLoad()
        {
            acWorkspaces.Clear();

            foreach (Workspace item in WorkspaceManager.GetWorkspaces())
            {
                acWorkspaces.AddObject(new WorkspaceModel(item));
            }
        }

        #endregion
    }

    /// <summary>
    /// Registered under this name for the Objective‑C runtime; it adds only the two constructors to
    /// BaseView.
    /// </summary>
    [Register("EmbeddedOneDriveView")]
    public class EmbeddedOneDriveView : BaseView
    {
        #region Constructors
        public EmbeddedOneDriveView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public EmbeddedOneDriveView(NSCoder coder) : base(coder) { }
        #endregion
    }
}
