/*
 * Edits the data source's custom variables on a settings tab. AwakeFromNib copies the settings
 * model's variable models into the array controller. The New, Edit and Delete buttons then change
 * that list through EditDataSourceVariableViewController sheets or a confirmation prompt.
 * OnBeforeOKClick writes the arranged list back to the settings model, so list changes reach the
 * model only on OK.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DataSourceSettingsCustomVariablesTabViewController : BgalvoTecSourceSettingsViewController
    {
        public DataSourceSettingsCustomVariablesTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsCustomVariablesTabViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsCustomVariablesTabViewController() : base("DataSourceSettingsCustomVariablesTabView", NSBundle.MainBundle)
        {
        }

        [Action("butCustomVariablesDeleteClick:")]
        private void OnDeleteCustomVariablesClick(NSObject sender)
        {
            // Any answer other than No removes the row at SelectionIndex.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedCustomVariables) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            this.acCustomVariables.RemoveAt((nint)this.acCustomVariables.SelectionIndex);
        }

        [Action("butCustomVariablesEditClick:")]
        private void OnEditCustomVariablesClick(NSObject sender)
        {
            if (this.acCustomVariables.SelectedObjects.Length == 0)
            {
                return;
            }

            // The dialog edits its own copy, and the selected model is updated in place only after
            // OK, so cancelling leaves it untouched. The full list is passed so the dialog can
            // reject duplicate names.
            var variable = this.acCustomVariables.SelectedObjects[0] as Client.Scaffolds.DataSourceVariableModel;
            var variables = this.acCustomVariables.ArrangedObjects().Select(sel => sel as Client.Scaffolds.DataSourceVariableModel).ToArray();
            var dialog = new EditDataSourceVariableViewController(variables, variable);

            if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            variable.Name = dialog.CurrentVariable.Name;
            variable.DataSourceVariableDescription = dialog.CurrentVariable.DataSourceVariableDescription;
            variable.Value = dialog.CurrentVariable.Value;
        }

        [Action("butCustomVariablesNewClick:")]
        private void OnNewCustomVariablesClick(NSObject sender)
        {
            var variables = this.acCustomVariables.ArrangedObjects().Select(sel => sel as Client.Scaffolds.DataSourceVariableModel).ToArray();
            // The new model comes from the dialog and is appended only after OK.
            var dialog = new EditDataSourceVariableViewController(variables);

            if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.acCustomVariables.AddObject(dialog.CurrentVariable);
        }

        public DataSourceSettingsCustomVariablesTabView View => (DataSourceSettingsCustomVariablesTabView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // With no sort descriptors, the arranged order is the insertion order, which is the
            // order written back in OnBeforeOKClick.
            this.acCustomVariables.SortDescriptors = new NSSortDescriptor[0];

            var variables = this.DataSourceSettingsModel.DataSourceVariableModels;

	        // A null list leaves the table empty and skips the selection reset below.
	        if (variables == null)
	        {
		        return;
	        }

			foreach (var variable in variables)
			{
				this.acCustomVariables.AddObject(variable);
			}

            // The tab opens with nothing selected.
            this.acCustomVariables.SelectionIndexes = new NSIndexSet();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // This runs only when base validation passes; the arranged objects replace the model's
            // array with a new array.
            this.DataSourceSettingsModel.DataSourceVariableModels = this.acCustomVariables.ArrangedObjects().Select(sel => sel as Client.Scaffolds.DataSourceVariableModel).ToArray();
            return true;
        }
    }
}
