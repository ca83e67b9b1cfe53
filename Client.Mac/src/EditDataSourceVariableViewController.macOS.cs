/*
 * Sheet that creates or edits one data source variable. The constructor builds a fresh
 * CurrentVariable and, when editing, copies the name (with '$' removed), description and value
 * into it, so the caller's model is untouched until the caller copies the result back. While the
 * sheet is open, KVO on name and value re-runs UpdateOkButtonState, which colours the name field
 * and enables or disables OK. OnBeforeOKClick then wraps the name in '$' and rejects names that
 * are already in use. Release removes the two observers that AwakeFromNib added.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EditDataSourceVariableViewController : Client.BaseViewController
    {
        /// <summary>
        /// Variable being edited, or null when creating one; it lets an unchanged name pass the
        /// duplicate check.
        /// </summary>
        private readonly Client.Scaffolds.DataSourceVariableModel _dataSourceVariable;

        private Client.Scaffolds.DataSourceVariableModel _currentVariable;

        public EditDataSourceVariableView View => (EditDataSourceVariableView)base.View;

        /// <summary>
        /// Every variable in the caller's list, searched for duplicate names.
        /// </summary>
        private Client.Scaffolds.DataSourceVariableModel[] CurrentVariables { get; set; }

        public EditDataSourceVariableViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditDataSourceVariableViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public EditDataSourceVariableViewController(Client.Scaffolds.DataSourceVariableModel[] currentVariables, Client.Scaffolds.DataSourceVariableModel dataSourceVariable = null) : base("EditDataSourceVariableView", NSBundle.MainBundle)
        {
            CurrentVariables = currentVariables;
            this._dataSourceVariable = dataSourceVariable;
            CurrentVariable = new Client.Scaffolds.DataSourceVariableModel(new Business.DataSourceVariable());

            if (dataSourceVariable != null)
            {
                CurrentVariable.Name = dataSourceVariable.Name.Replace("$", string.Empty);
                CurrentVariable.DataSourceVariableDescription = dataSourceVariable.DataSourceVariableDescription;
                CurrentVariable.Value = dataSourceVariable.Value;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = Properties.UIResources.FrmEditDataSourceVariables_WizardTitle;
            this.headerView.Image = Managers.ImageResources.RibbonVariableLarge;
            this.CurrentVariable.AddObserver(this, @"value", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.CurrentVariable.AddObserver(this, @"name", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // The formatter shows the name in upper case.
            this.txtName.Formatter = new VariableNameFormatter();

            // Sets the initial OK state before any change notification arrives.
            UpdateOkButtonState();
        }

        public override void ObserveValue(Foundation.NSString keyPath, Foundation.NSObject control, Foundation.NSDictionary change, IntPtr context)
        {
            if (keyPath == @"value" || keyPath == @"name")
            {
                if (control == this.CurrentVariable)
                {
                    UpdateOkButtonState();
                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Normalises the name to one pair of '$': both 'host' and '$host$' become '$host$'.
            this.CurrentVariable.Name = "$" + this.CurrentVariable.Name.Replace("$", string.Empty) + "$";

            if (ContainsDataSourceName(this.CurrentVariable.Name))
            {
                Kernel.UIService.ShowErrorMessage(Properties.MsgResources.ThisNameAlreadyExists, false);
                return false;
            }

            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            this.CurrentVariable.RemoveObserver(this, @"value", IntPtr.Zero);
            this.CurrentVariable.RemoveObserver(this, @"name", IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Compares case-insensitively against the list, except that a name equal to the edited
        /// variable's original name is never a duplicate. For example, editing '$HOST$' and keeping
        /// '$host$' returns false, while renaming to '$PORT$' when the list holds '$port$' returns
        /// true. Finally, the name without '$' is matched exactly against the global
        /// VariableManager variables.
        /// </summary>
        private bool ContainsDataSourceName(string name)
        {
            if (this.CurrentVariables == null)
            {
                return false;
            }

            if (this._dataSourceVariable != null)
            {
                if (string.Equals(this._dataSourceVariable.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            foreach (var variable in this.CurrentVariables)
			{
				if (string.Equals(variable.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			var variableName = CurrentVariable.Name.Trim(new char[] { '$' });
			if (Managers.VariableManager.Variables.Any(x => x.Name == variableName))
			{
				return true;
			}

            return false;
        }

        /// <summary>
        /// True only when every character is a digit, an upper-case ASCII letter or an underscore;
        /// an empty string passes. Callers upper-case the name first, so 'my_var' passes while
        /// 'my-var' and 'a b' fail.
        /// </summary>
        private bool CharacterIsValid(string name)
        {
            foreach (char c in name)
            {
                if (@"0123456789QWERTYUIOPASDFGHJKLZXCVBNM_".IndexOf(c) < 0)
                {
                    return false;
                }
            }
            
            return true;
        }

        private void UpdateOkButtonState()
        {
            var validVariable = CharacterIsValid(this.CurrentVariable.Name.ToUpper());

            if(validVariable)
            {
                this.txtName.TextColor = NSColor.ControlText;
            }
            else
            {
                this.txtName.TextColor = NSColor.Red;
            }

            // OK needs a non-blank name, a non-blank value and valid characters. An empty name
            // keeps the normal text colour but still disables OK.
            this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.CurrentVariable.Name.Trim()) && !string.IsNullOrEmpty(this.CurrentVariable.Value.Trim()) && validVariable;
        }

        /// <summary>
        /// Displays values in upper case, while GetObjectValue hands back the typed string
        /// unchanged as the object value.
        /// </summary>
        private class VariableNameFormatter : Foundation.NSFormatter
        {
            public override string StringFor(Foundation.NSObject value)
            {
                if (value == null)
                {
                    return string.Empty;
                }

                return value.ToString().ToUpper();
            }

            [Foundation.Export("getObjectValue:forString:errorDescription:")]
            private bool GetObjectValue(IntPtr ptr, string @string, IntPtr value)
            {
                var nsString = @string.ToNSString();
                // The out parameter receives a retained-then-autoreleased NSString, so the native
                // caller's reference outlives this call.
                System.Runtime.InteropServices.Marshal.WriteIntPtr(ptr, nsString.DangerousRetain().DangerousAutorelease().Handle);

                return true;
            }
        }

        /// <summary>
        /// Wrapped in change notifications so that observers of currentVariable see when the model
        /// is replaced.
        /// </summary>
        [Foundation.Export("currentVariable")]
        public Client.Scaffolds.DataSourceVariableModel CurrentVariable
        {
            get
            {
                return this._currentVariable;
            }
            set
            {
                this.WillChangeValue("currentVariable");
                this._currentVariable = value;
                this.DidChangeValue("currentVariable");
            }
        }
    }
}
