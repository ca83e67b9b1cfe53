/*
 * Runs a dialog that edits a single name/value variable, either a new one or a copy of an existing
 * one. The constructor copies the given variable's name and value into a fresh model, so the
 * caller's object is untouched until it copies the result back. AwakeFromNib registers key-value
 * observers on the model's name and value. ObserveValue then reruns UpdateUI, which colours the
 * name field and enables OK. OnBeforeOKClick wraps the name in dollar signs and rejects
 * duplicates. Release removes the observers, so it must follow AwakeFromNib.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Business.Tools;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CustomVariableOptionEditorViewController")]
    public class CustomVariableOptionEditorViewController : Client.BaseViewController
    {
        public CustomVariableOptionEditorViewController(IntPtr handle) : base(handle) { }

        [Export ("initWithCoder:")]
        public CustomVariableOptionEditorViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Original variable being edited, or null for a new one; its name is exempt from the
		/// duplicate check.
		/// </summary>
		private readonly Client.Scaffolds.OptionVariableModel _optionVariable;

        private Client.Scaffolds.OptionVariableModel _currentVariable;

	    /// <summary>
	    /// currentVariables is the full list used for duplicate checks and may contain
	    /// optionVariable itself.
	    /// </summary>
	    public CustomVariableOptionEditorViewController(Client.Scaffolds.OptionVariableModel[] currentVariables, Client.Scaffolds.OptionVariableModel optionVariable = null)
            : base("CustomVariableOptionEditor", NSBundle.MainBundle)
        {
			CurrentVariables = currentVariables;
		    _optionVariable = optionVariable;
			// Always a new model, so cancelling leaves the passed variable unchanged.
			CurrentVariable = new Client.Scaffolds.OptionVariableModel(new OptionVariable());

			if (optionVariable != null)
			{
				CurrentVariable.Name = optionVariable.Name;
				CurrentVariable.Value = optionVariable.Value;
            }
	    }

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private NSTextField txtName { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (txtName != null)
            {
                txtName.Dispose();
                txtName = null;
            }
        }

	    public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();

	        this.headerView.Title = UIResources.FrmCustomVariableOptionEditor_WizardTitle;
	        this.headerView.Image = ImageResources.RibbonVariableLarge;
            // These registrations pair with the removals in Release; Foundation raises an
            // exception when removing an observer that was never added.
            this.CurrentVariable.AddObserver(this, "name", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.CurrentVariable.AddObserver(this, "value", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // The formatter passes typed text through unchanged but displays it upper-cased.
            this.txtName.Formatter = new TestFormater();
	        this.UpdateUI();
	    }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            // Other key paths or objects go to the base class, so its own observations keep
            // working.
            if ((keyPath == "name" || keyPath == "value") && control == this.CurrentVariable)
            {
                this.UpdateUI();
            }
            else
            {
                base.ObserveValue(keyPath, control, change, context);
            }
        }

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

           // Strips every dollar sign and wraps the name in one pair, e.g. "a$b" becomes "$ab$";
           // this changes the model even when the check below fails.
           CurrentVariable.Name = "$" + CurrentVariable.Name.Replace("$", string.Empty) + "$";
		   if (ThisVariableNameAlreadyExists(CurrentVariable.Name))
		   {
				// The dialog result is ignored; returning false keeps the editor open.
				bool ok = Kernel.UIService.ShowErrorMessage(MsgResources.ThisNameAlreadyExists, false);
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

            this.CurrentVariable.RemoveObserver(this, "name", IntPtr.Zero);
            this.CurrentVariable.RemoveObserver(this, "value", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Returns false when there is no list, or when the name equals the edited variable's
        /// original name (case-insensitive). That check runs before the loop, so the variable's own
        /// entry in the list does not count. Otherwise it is true if any listed variable matches
        /// case-insensitively, or any VariableManager variable matches the name without dollar
        /// signs case-sensitively.
        /// </summary>
        bool ThisVariableNameAlreadyExists(string name)
        {
			if (this.CurrentVariables == null)
			{
				return false;
			}

			if (_optionVariable != null)
			{
			    if (string.Equals(_optionVariable.Name, name, StringComparison.CurrentCultureIgnoreCase))
			    {
			        return false;
			    }
			}

			foreach (var variable in this.CurrentVariables)
			{
				if (string.Equals(variable.Name, name, StringComparison.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}

			var currentVariableName = CurrentVariable.Name.Trim('$');


            if (VariableManager.Variables.Any(x=> x.Name == currentVariableName))
			{
				return true;
			}

            return false;
        }

	    /// <summary>
	    /// True when every character appears in VariableNameCharSet; an empty name gives true.
	    /// </summary>
	    bool IsValidVariableNameChar(string name)
	    {
	        foreach (var c in name)
	        {
	            if (VariableManager.VariableNameCharSet.IndexOf(c) < 0)
	            {
	                return false;
	            }
	        }
	        return true;
	    }

	    private void UpdateUI()
        {
            // The check runs on the upper-cased name, so lower-case letters are judged by their
            // upper-case forms.
            var isNameValid = this.IsValidVariableNameChar(this.CurrentVariable.Name.ToUpper());
            if (isNameValid)
            {
                this.txtName.TextColor = NSColor.ControlText;
            }
            else
            {
                this.txtName.TextColor = NSColor.Red;
            }

            // OK needs a non-blank name, a non-blank value and valid characters; e.g. name "AB"
            // with value " " keeps it disabled.
            this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.CurrentVariable.Name.Trim()) && !string.IsNullOrEmpty(this.CurrentVariable.Value.Trim()) && isNameValid;
        }

        /// <summary>
        /// Will/DidChangeValue around the set let bindings on "currentVariable" see the model being
        /// replaced.
        /// </summary>
        [Export("currentVariable")]
        public Client.Scaffolds.OptionVariableModel CurrentVariable
        {
            get => _currentVariable;
            private set
            {
                WillChangeValue("currentVariable");
                _currentVariable = value;
                DidChangeValue("currentVariable");
            }
        }

        public new CustomVariableOptionEditorView View => (CustomVariableOptionEditorView)base.View;

        private Client.Scaffolds.OptionVariableModel[] _currentVariables;

        private Client.Scaffolds.OptionVariableModel[] CurrentVariables
		{
			get { return _currentVariables; }
			set { _currentVariables = value; }
        }

        /// <summary>
        /// GetObjectValue accepts any text by returning true and storing it as typed, while
        /// StringFor shows values upper-cased and null as empty.
        /// </summary>
        private class TestFormater : NSFormatter
        {
            [Export("getObjectValue:forString:errorDescription:")]
            private bool GetObjectValue(IntPtr objRef, string str, IntPtr error)
            {
                NSString nsValue = str.ToNSString();
                // Retain plus autorelease gives the out-parameter an object that outlives the
                // local wrapper until the autorelease pool drains.
                Marshal.WriteIntPtr(objRef, nsValue.DangerousRetain().DangerousAutorelease().Handle);
                return true;
            }

            public TestFormater()
            {
            }

            public override string StringFor(NSObject value)
            {
                if (value == null)
                {
                    return string.Empty;
                }

                return value.ToString().ToUpper();
            }
        }
    }
}
