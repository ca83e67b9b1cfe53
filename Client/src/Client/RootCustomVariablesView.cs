/*
 * Edits the root's list of custom variables through a table backed by an array controller. After
 * the nib loads, the controller adds add, delete and edit buttons to the action bar and fills the
 * array controller from Root.VaultVariableModels. Add and Edit each open
 * EditDataSourceVariableViewController as a sheet and apply its values only when it returns OK.
 * Additions and removals stay in the array controller until OK, which replaces the root's array
 * with the arranged objects.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using System.CodeDom.Compiler;
using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Windows.Forms;

namespace Client
{
    /// <summary>
    /// The registered name lets the runtime create this type for the view named in the nib.
    /// </summary>
    [Register("RootCustomVariablesView")]
    public class RootCustomVariablesView : BaseView
    {
        public RootCustomVariablesView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RootCustomVariablesView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("RootCustomVariablesViewController")]
    public class RootCustomVariablesViewController : ConnectionModelViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public RootCustomVariablesViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public RootCustomVariablesViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public RootCustomVariablesViewController(ConnectionEngine engine) : base(engine, "RootCustomVariablesView")
        {
        }

        #endregion

        #region Properties

        public new RootCustomVariablesView View => (RootCustomVariablesView)base.View;

        #endregion

        #region UI Initialization

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // One transformer instance is shared by both bindings that follow the selection.
            HasSelectionTransformer hasSelectionTransformer = new HasSelectionTransformer();

            actionBar.AddActionButton(this, new ObjCRuntime.Selector("AddClick:"), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAddAttachment);
            var remove = actionBar.AddActionButton(this, new ObjCRuntime.Selector("DeleteClick:"), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDeleteAttachment);
            // Delete and Edit take their enabled state from the array controller's
            // selectionIndexes, converted by HasSelectionTransformer.
            remove.Bind(new NSString("enabled"), acCustomVariables, "selectionIndexes", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
            var edit = actionBar.AddActionButton(this, new ObjCRuntime.Selector("EditClick:"), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEditAttachment);
            edit.Bind(new NSString("enabled"), acCustomVariables, "selectionIndexes", NSDictionary.FromObjectAndKey(hasSelectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
        
            // An empty sort list keeps the stored order, which is also the order written back on
            // OK.
            acCustomVariables.SortDescriptors = new NSSortDescriptor[0];

            var credentials = ConnectionModel.Root.VaultVariableModels;
            if (credentials == null)
            {
                // With no variables on the root, the array controller keeps whatever content the
                // nib gave it.
                return;
            }

            // The mutable copy allows the array controller to add and remove items.
            acCustomVariables.Content = NSArray.FromNSObjects(credentials).MutableCopy();
            //Needed to fix a bug where the selectedindex set by default to 0 instead of -1.  This meant that the first item is alway selected when the tab page is first shown
            acCustomVariables.SelectionIndexes = new NSIndexSet();
        }

        public override bool OnBeforeOKClick()
        {
            var onBeforeOk = base.OnBeforeOKClick();
            if (!onBeforeOk)
            {
                return false;
            }

            // The whole array on the root is replaced, so additions and removals reach the root
            // only here. Edit has already changed the selected model objects directly.
            ConnectionModel.Root.VaultVariableModels = acCustomVariables.ArrangedObjects().OfType<VaultVariableModel>().ToArray();
            return true;
        }

        #endregion

        #region Outlets

        [Outlet]
        NSArrayController acCustomVariables { get; set; }

        [Outlet]
        ActionBar actionBar { get; set; }

        [Outlet]
        NSTableView tvCustomVariables { get; set; }

        #endregion

        #region Events

        [Action("DeleteClick:")]
        private void DeleteClick(NSObject sender)
        {
            // Answering No leaves the list unchanged.
            if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedCustomVariables) == DialogResult.No)
            {
                return;
            }

            // Only the item at SelectionIndex is removed, even if several rows are selected.
            this.acCustomVariables.RemoveAt(this.acCustomVariables.SelectionIndex);
        }

        [Action("EditClick:")]
        private void EditClick(NSObject sender)
        {
            if (this.acCustomVariables.SelectedObjects.Length == 0)
            {
                return;
            }

            VaultVariableModel variable = this.acCustomVariables.SelectedObjects[0] as VaultVariableModel;

            // The dialog receives the full current list along with the variable being edited.
            var editViewController = new EditDataSourceVariableViewController(this.Engine, this.acCustomVariables.ArrangedObjects().OfType<VaultVariableModel>().ToArray(), variable);
            if (DialogHelper.RunSheetForController(editViewController, true) != DialogResult.OK)
            {
                return;
            }

            // Values are copied only after OK; the dialog's DataSourceVariableDescription maps to
            // VaultVariableDescription.
            variable.Name = editViewController.CurrentVariable.Name;
            variable.VaultVariableDescription = editViewController.CurrentVariable.DataSourceVariableDescription;
            variable.Value = editViewController.CurrentVariable.Value;
        }

        [Action("AddClick:")]
        private void AddClick(NSObject sender)
        {
            var editViewController = new EditDataSourceVariableViewController(this.Engine, this.acCustomVariables.ArrangedObjects().OfType<VaultVariableModel>().ToArray());
            if (DialogHelper.RunSheetForController(editViewController, true) != DialogResult.OK)
            {
                return;
            }

            // Builds a new model around a new VaultVariable from the dialog values and appends it
            // to the array controller. It reaches the root on OK.
            this.acCustomVariables.AddObject(new VaultVariableModel(this.Engine, new Daldevel.RemoteDesktopManager.Business.VaultVariable(editViewController.CurrentVariable.Name, editViewController.CurrentVariable.DataSourceVariableDescription, editViewController.CurrentVariable.Value)));
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (acCustomVariables != null)
            {
                acCustomVariables.Dispose();
                acCustomVariables = null;
            }

            if (tvCustomVariables != null)
            {
                tvCustomVariables.Dispose();
                tvCustomVariables = null;
            }

            if (actionBar != null)
            {
                actionBar.Dispose();
                actionBar = null;
            }
        }
    }
}
