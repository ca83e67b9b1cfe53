/*
 * Edits a list of SSH terminal environment variables in a table backed by an NSArrayController.
 * The caller sets Variables before the nib loads. AwakeFromNib wires the add and remove buttons
 * and fills the controller with one model per variable, and GetVariables reads the edited rows
 * back out. Edits live in the controller; Variables itself is never updated here.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EnvironmentVariablesViewController")]
    public class EnvironmentVariablesViewController : BaseViewController
    {
        public EnvironmentVariablesViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public EnvironmentVariablesViewController(NSCoder coder) : base(coder)
        {
        }

        public EnvironmentVariablesViewController(ConnectionEngine engine) : base(engine, "EnvironmentVariablesView", NSBundle.MainBundle)
        {
        }

        public SSHTerminalEnvironmentVariable[] Variables { get; set; }

        public new EnvironmentVariablesView View => (EnvironmentVariablesView)base.View;


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            actionBar.AddActionButton(AddEnvironmentVariable, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            // The remove button is enabled only while the controller has a selection, via
            // HasSelectionTransformer.
            var removeButton = actionBar.AddActionButton(RemoveEnvironmentVariables, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.gbRemove);

            removeButton.Bind("enabled", arrayController, "selectionIndexes",
                new BindingOptions()
                {
                   ValueTransformer = new HasSelectionTransformer()
                });

            // Variables must be assigned before this runs, because it is enumerated here; each
            // entry becomes one EnvironmentVariableModel row.
            foreach (var variable in Variables)
            {
                AddVariable(variable);
            }
        }

        /// <summary>
        /// Builds a new array from the controller's arranged objects, so the order matches the
        /// table as shown, includes in-place edits and skips any object that is not an
        /// EnvironmentVariableModel.
        /// </summary>
        public SSHTerminalEnvironmentVariable[] GetVariables()
        {
            var list = new List<SSHTerminalEnvironmentVariable>();

            foreach (var nsObject in arrayController.ArrangedObjects())
            {
                if (nsObject is EnvironmentVariableModel model)
                {
                    list.Add(new SSHTerminalEnvironmentVariable( model.Name, model.Value));
                }
            }

            return list.ToArray();
        }

        private void AddEnvironmentVariable(object sender, EventArgs args)
        {
            // Adds an empty row for the user to fill in the table.
            var model = new EnvironmentVariableModel();
            arrayController.AddObject(model);
        }

        private void AddVariable(SSHTerminalEnvironmentVariable variable)
        {
            var model = new EnvironmentVariableModel(variable.Variable, variable.Value);
            arrayController.AddObject(model);
        }

        private void RemoveEnvironmentVariables(object sender, EventArgs args)
        {
            // Removes every selected row in one call.
            arrayController.Remove(arrayController.SelectionIndexes);
        }

        [Outlet] 
        private ActionBar actionBar { get; set; }

        [Outlet] 
        private NSArrayController arrayController { get; set; }

        /// <summary>
        /// Disposes each outlet and clears its property; the null checks make repeated calls do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (arrayController != null)
            {
                arrayController.Dispose();
                arrayController = null;
            }
            
            if (actionBar != null)
            {
                actionBar.Dispose();
                actionBar = null;
            }
        }
    }
}
