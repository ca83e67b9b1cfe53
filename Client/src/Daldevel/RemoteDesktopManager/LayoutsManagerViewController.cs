/*
 * Dialog listing saved window layouts, from which the user opens, edits or removes them. Refresh
 * reloads the layouts from WindowLayoutManager into the array controller, wraps each in a
 * WorkspaceModel and restores the prior selection by name. Bindings on the controller's
 * selectionIndexes enable the buttons. Open stores the chosen layout in Workspace and closes the
 * host with OK, so callers read Workspace after the dialog returns. Edit runs an editor sheet,
 * saves the result and removes the old entry after a rename.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;

using Foundation;

using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LayoutsManagerViewController")]
    public class LayoutsManagerViewController : Client.BaseViewController
    {
        private NSButton butEdit;
        private NSButton butRemove;
        /// <summary>
        /// Built in code rather than loaded from the nib; it reaches the dialog through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton butOpen = new NSButton();

        public LayoutsManagerViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LayoutsManagerViewController(NSCoder coder) : base(coder)
        {
        }

        public LayoutsManagerViewController(Managers.ConnectionEngine engine) : base(engine, "LayoutsManagerView", NSBundle.MainBundle)
        {
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { butOpen };

        public new LayoutsManagerView View => (LayoutsManagerView)base.View;

        /// <summary>
        /// Only butOpenClick sets this; it stays unset unless Open was used.
        /// </summary>
        public Workspace Workspace { get; private set; }

        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acWorkspaces { get; set; }

        [Outlet]
        private Client.SimpleCollectionView cvWorkspaces { get; set; }

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // When hosted, OK is relabelled Close and Cancel is hidden, so Open is the only way to
            // return a layout.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.lblClose;
                DialogHost.CancelButton.Hidden = true;
            }

            cvWorkspaces.AutoBindItem = false;
            
            // Double-clicking an item runs the same handler as the Edit button.
            EventSubscriptionHandler.RegisterEventHandler(butEditClick, handler => cvWorkspaces.OnDoubleClick += handler,
                handler => cvWorkspaces.OnDoubleClick -= handler);

            hvHeaderView.Image = ImageResources.RibbonLayoutLarge;
            hvHeaderView.Title = UIResources.lblLayouts;

            butOpen.Title = UIResources.lblOpen;
            butOpen.BezelStyle = NSBezelStyle.Rounded;
            butOpen.SetButtonType(NSButtonType.MomentaryPushIn);
            butOpen.Activated += butOpenClick;
            // Open and Edit use the single-selection transformer; Remove uses the any-selection
            // one because it loops over every selected item.
            butOpen.Bind(new NSString("enabled"), acWorkspaces, "selectionIndexes", NSDictionary.FromObjectAndKey(new Client.HasSingleSelectionTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));

            butEdit = abActions.AddActionButton(butEditClick, NSImage.ImageNamed("NSActionTemplate"), UIResources.lblEdit);
            butEdit.Bind(new NSString("enabled"), acWorkspaces, "selectionIndexes",
                NSDictionary.FromObjectAndKey(new Client.HasSingleSelectionTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));

            butRemove = abActions.AddActionButton(butRemoveClick, NSImage.ImageNamed("NSRemoveTemplate"), UIResources.lblRemove);
            butRemove.Bind(new NSString("enabled"), acWorkspaces, "selectionIndexes",
                NSDictionary.FromObjectAndKey(new Client.HasSelectionTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));

            Refresh();
        }

        private void butEditClick(object sender, EventArgs args)
        {
            // Only the first selected item is edited.
            var selectedWorkspace = acWorkspaces.SelectedObjects.Length > 0
                ? acWorkspaces.SelectedObjects[0] as Client.Scaffolds.WorkspaceModel
                : null;

            if (selectedWorkspace?.Workspace is null)
            {
                return;
            }

            // The name is captured before editing so a rename can be detected afterwards.
            var workspaceName = selectedWorkspace.Workspace.Name;
            var editor = new LayoutEditorViewController(Engine, selectedWorkspace.Workspace);

            if (DialogHelper.RunSheetForController(editor, View.Window, true) == System.Windows.Forms.DialogResult.OK)
            {
                // The last argument is true only when the name is unchanged. Example: renaming "A"
                // to "B" saves "B", and "A" is deleted only if that save succeeds, so a failed
                // save keeps the original.
                if (WindowLayoutManager.SaveLayout(Engine, selectedWorkspace.Workspace, workspaceName == selectedWorkspace.Workspace.Name))
                {
                    if (workspaceName != selectedWorkspace.Workspace.Name)
                    {
                        WindowLayoutManager.DeleteLayout(Engine, workspaceName);
                    }
                }
            }

            // Runs even when the sheet is cancelled.
            Refresh();
        }

        private void butOpenClick(object sender, EventArgs args)
        {
            var selectedWorkspace = acWorkspaces.SelectedObjects.Length > 0
                ? acWorkspaces.SelectedObjects[0] as Client.Scaffolds.WorkspaceModel
                : null;
            if (selectedWorkspace is null)
            {
                return;
            }

            // The model's Workspace is stored as is, without a null check.
            Workspace = selectedWorkspace.Workspace;
            if (DialogHost != null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        private void butRemoveClick(object sender, EventArgs args)
        {
            // Items that are not WorkspaceModel become null here and are skipped later.
            var selectedWorkspaces = acWorkspaces.SelectedObjects.Select(workspace => workspace as Client.Scaffolds.WorkspaceModel);

            var numSelected = selectedWorkspaces.Count();
            // Several items get one confirmation showing the count; a single item is confirmed by
            // name inside the loop. Declining returns before Refresh.
            if (numSelected > 1)
            {
                if (!Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXSelectedWorkspaces, numSelected)))
                {
                    return;
                }
            }

            foreach (var workspace in selectedWorkspaces)
            {
                if (numSelected == 1)
                {
                    if (!Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXWorkspace, workspace.Name)))
                    {
                        return;
                    }
                }

                if (workspace?.Workspace is null)
                {
                    continue;
                }

                WindowLayoutManager.DeleteLayout(Engine, workspace.Workspace.Name);
            }

            Refresh();
        }

        private void Refresh()
        {
            // Names are read before the content is replaced. New model objects are created, so the
            // selection is matched by name: a selected "A" stays selected if "A" still exists, and
            // deleted layouts drop out.
            var selectedNames = acWorkspaces.SelectedObjects.Cast<Client.Scaffolds.WorkspaceModel>().Select(workspace => workspace.Name).ToArray();

            var workspaces = WindowLayoutManager.GetLayouts(Engine).Select(workspace => new Client.Scaffolds.WorkspaceModel(Engine, workspace)).ToArray();
            var filteredWorkspaces = workspaces.Where(workspace => selectedNames.Contains(workspace.Name)).ToArray();

            acWorkspaces.Content = NSArray.FromNSObjects(workspaces);
            acWorkspaces.SelectedObjects = filteredWorkspaces.Cast<NSObject>().ToArray();
        }

        /// <summary>
        /// Disposes the four outlet objects and clears their references.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (acWorkspaces != null)
            {
                acWorkspaces.Dispose();
                acWorkspaces = null;
            }

            if (cvWorkspaces != null)
            {
                cvWorkspaces.Dispose();
                cvWorkspaces = null;
            }
        }
    }
}
