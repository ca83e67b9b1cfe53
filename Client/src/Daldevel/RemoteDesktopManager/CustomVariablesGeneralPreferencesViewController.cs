/*
 * Shows the option variables of a preferences page through an array controller. New and Edit open
 * the variable editor as a sheet, passing every listed variable for the duplicate check. Delete
 * asks for confirmation first. The array controller holds the working list: AwakeFromNib fills it
 * from Model, and OnClose writes the arranged objects back. Changes therefore reach Model only
 * when the page closes.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CustomVariablesGeneralPreferencesViewController")]
	public class CustomVariablesGeneralPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors
        [Export ("initWithCoder:")]
        public CustomVariablesGeneralPreferencesViewController (NSCoder coder) : base (coder) { }

	    public CustomVariablesGeneralPreferencesViewController() : base("CustomVariablesGeneralPreferencesViewController")
	    {
		}

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acCustomVariables { get; set; }

        #endregion

        #region IBAction

        [Action("butDeleteClick:")]
        private void butDeleteClick(NSObject sender)
        {
			// Only a single selected item is acted on; no selection or several selected items do
			// nothing.
			if (acCustomVariables.SelectedObjects.Length != 1)
			{
				return;
			}

			var variableModel = acCustomVariables.SelectedObjects[0] as Client.Scaffolds.OptionVariableModel;
			if (variableModel == null)
			{
				return;
			}

			var deleteResult = Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXCustomVariable, variableModel.Name), this.View.Window.ToIWindow(), false);
            if (deleteResult)
            {
                // Removes the item from the array controller only; Model is updated in OnClose.
                this.acCustomVariables.Remove(variableModel);
            }
           
        }

        [Action("butEditClick:")]
        private void butEditClick(NSObject sender)
        {
	        if (acCustomVariables.SelectedObjects.Length != 1)
	        {
		        return;
	        }

	        var variableModel = acCustomVariables.SelectedObjects[0] as Client.Scaffolds.OptionVariableModel;
	        if (variableModel == null)
	        {
		        return;
	        }

	        // The selected variable is in the list too; the editor exempts its original name from
	        // the duplicate check.
	        var vc = new CustomVariableOptionEditorViewController(this.acCustomVariables.ArrangedObjects().Select(x => x as Client.Scaffolds.OptionVariableModel).ToArray(), variableModel);

	        if (DialogHelper.RunSheetForController(vc, this.View.Window) != DialogResult.OK)
	        {
		        return;
	        }

	        // Values are copied back only after OK; on cancel the listed model keeps its old name
	        // and value.
	        variableModel.Name = vc.CurrentVariable.Name;
	        variableModel.Value = vc.CurrentVariable.Value;
        }

        [Action("butNewClick:")]
        private void butNewClick(NSObject sender)
        {
            var vc = new CustomVariableOptionEditorViewController(this.acCustomVariables.ArrangedObjects().Select(x => x as Client.Scaffolds.OptionVariableModel).ToArray());

	        if (DialogHelper.RunSheetForController(vc, this.View.Window) != DialogResult.OK)
	        {
		        return;
	        }

			// Adds the editor's own model, whose name OnBeforeOKClick has already wrapped in
			// dollar signs.
			this.acCustomVariables.AddObject(vc.CurrentVariable);
        }


        #endregion

        #region Properties

        public override NSImage Icon => NSImage.ImageNamed(Client.AppkitConstants.NSImageNamePreferencesGeneral);
       
        
        public new CustomVariablesGeneralPreferencesView View => (CustomVariablesGeneralPreferencesView)base.View;
        #endregion

        #region Methods

        private void ReleaseDesignerOutlets()
        {
            if (acCustomVariables != null)
            {
                acCustomVariables.Dispose();
                acCustomVariables = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// No sort descriptors keeps the items in insertion order, which is the order OnClose
			// saves.
			this.acCustomVariables.SortDescriptors = new NSSortDescriptor[0];
			var items = Model.OptionVariableModels;
            // With no stored variables the list stays empty and the selection reset below is
            // skipped.
            if (items == null)
            {
                return;
            }

            foreach (var variableModel in items)
            {
                this.acCustomVariables.AddObject(variableModel);
            }

            // AddObject can select inserted items, so the selection is cleared and the page opens
            // with nothing selected.
            this.acCustomVariables.SelectionIndexes = new NSIndexSet();
        }

        public override void OnClose()
        {
            base.OnClose();

			// The as-cast turns any item that is not an OptionVariableModel into a null entry.
			Model.OptionVariableModels = this.acCustomVariables.ArrangedObjects().Select(x => x as Client.Scaffolds.OptionVariableModel).ToArray();
        }

        protected override void Initialize()
        {
            Title = UIResources.butCustomVariables;
            base.Initialize();
        }

        #endregion
    }
}
