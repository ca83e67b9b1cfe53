using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Adds a data source variable or edits one: its name, value and description. The name is
    /// stored between dollar signs and must not be another variable's (an edited variable keeps its
    /// own) nor a built-in variable's.
    /// </summary>
    public class EditDataSourceVariablesWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtValue;
        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly Button butOk;

        private readonly DataSourceVariable[] currentVariables;
        private readonly DataSourceVariable editedVariable;

        public EditDataSourceVariablesWindow(DataSourceVariable[] currentVariables, DataSourceVariable dataSourceVariable = null) : base()
        {
            this.currentVariables = currentVariables;
            this.editedVariable = dataSourceVariable;
            this.Title = UIResources.FrmEditDataSourceVariables_WizardTitle;

            if (dataSourceVariable != null)
            {
                this.txtName.Text = dataSourceVariable.Name.Trim('$');
                this.txtValue.Text = dataSourceVariable.Value ?? string.Empty;
                this.txtDescription.Text = dataSourceVariable.Description ?? string.Empty;
            }

            this.UpdateOkButtonState();
        }

        /// <summary>The variable as confirmed with OK; null until then.</summary>
        public DataSourceVariable DataSourceVariable { get; private set; }

        private bool ContainsDataSourceName(string name)
        {
            if (this.editedVariable != null && string.Equals(this.editedVariable.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (this.currentVariables != null && this.currentVariables.Any(variable => string.Equals(variable.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            var variableName = name.Trim('$');
            return VariableManager.Variables.Any(x => x.Name == variableName);
        }

        private void UpdateOkButtonState()
        {
            // Only uppercase letters, digits and underscore make a name.
            var validVariable = this.txtName.Text.ToUpper().All(c => "0123456789QWERTYUIOPASDFGHJKLZXCVBNM_".IndexOf(c) >= 0);
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtName.Text.Trim()) && !string.IsNullOrEmpty(this.txtValue.Text.Trim()) && validVariable;
        }

        private void OnChanged(object sender, EventArgs args)
        {
            this.UpdateOkButtonState();
        }

        private void OnOk(object sender, EventArgs args)
        {
            var name = "$" + this.txtName.Text.ToUpper().Replace("$", string.Empty) + "$";
            if (this.ContainsDataSourceName(name))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThisNameAlreadyExists, false);
                return;
            }

            this.DataSourceVariable = new DataSourceVariable(name, this.txtDescription.Text, this.txtValue.Text);
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
    }
}
