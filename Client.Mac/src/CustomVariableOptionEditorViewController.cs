/*
 * Dialog controller for creating or editing one custom variable. The constructor copies the name
 * and value into a fresh model. Observers on that model's Name and Value revalidate after every
 * edit, and OK is enabled only for a non-blank, letters-only name with a non-blank value. On OK
 * the name is wrapped in dollar signs and checked case-insensitively against the sibling
 * variables, then checked without dollar signs against VariableManager's variables. Observers
 * added in AwakeFromNib are removed in Release.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("CustomVariableOptionEditorViewController")]
	public partial class CustomVariableOptionEditorViewController : BaseViewController
	{
		public CustomVariableOptionEditorViewController(IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public CustomVariableOptionEditorViewController(NSCoder coder) : base(coder) {
		}

		/// <summary>
		/// The variable being edited, or null when creating one; its own name is exempt from the
		/// duplicate check.
		/// </summary>
		private readonly OptionVariableModel previousValue;

		private OptionVariableModel currentVariable;

		[Export("currentVariable")]
		public OptionVariableModel CurrentVariable
		{
			get { return currentVariable; }
			private set
			{
				// Will/DidChangeValue raise KVO notifications so bindings to currentVariable pick
				// up the replaced model.
				WillChangeValue("currentVariable");
				this.currentVariable = value;
				DidChangeValue("currentVariable");
			}
		}

		private OptionVariableModel[] CurrentVariables { get; set; }

		public CustomVariableOptionEditorViewController(OptionVariableModel[] currentVariables, OptionVariableModel optionVariable = null) : base(nameof(CustomVariableOptionEditorViewController), NSBundle.MainBundle) {
			CurrentVariables = currentVariables;
			previousValue = optionVariable;
			// Edits go to this new model, so the passed optionVariable object itself is not
			// modified by the dialog.
			CurrentVariable = new OptionVariableModel(new OptionVariable());
			if (optionVariable != null) {
				CurrentVariable.Name = optionVariable.Name;
				CurrentVariable.Value = optionVariable.Value;
			}
		}

		public new CustomVariableOptionEditorView View {
			get {
				return (CustomVariableOptionEditorView)base.View;
			}
		}

		public override void AwakeFromNib () {
			base.AwakeFromNib ();
			headerView.Title = UIResources.FrmCustomVariableOptionEditor_WizardTitle;
			headerView.Image = ImageResources.RibbonVariableLarge;

			CurrentVariable.AddObserver(this, "Name", NSKeyValueObservingOptions.New, IntPtr.Zero);
			CurrentVariable.AddObserver (this, "Value", NSKeyValueObservingOptions.New, IntPtr.Zero);

			txtName.Formatter = new CustomVariableNameFormatter();

			// Runs once so the OK button and the text colour match the initial name before any
			// edit.
			ValidateName ();
		}

		public override void ObserveValue (NSString keyPath, NSObject control, NSDictionary change, IntPtr context) {
			// Only Name or Value changes on the current model trigger validation; every other
			// notification goes to the base class.
			if (((string)keyPath == "Name" || (string)keyPath == "Value") && control == CurrentVariable) {
				ValidateName ();	
			} else {
				base.ObserveValue (keyPath, control, change, context);
			}
		}

		public override bool OnBeforeOKClick() {
			if (!base.OnBeforeOKClick()) {
				return false;
			}

			// Every $ is stripped before wrapping, so "ab", "$ab" and "$ab$" all become "$ab$".
			CurrentVariable.Name = "$" +  CurrentVariable.Name.Replace("$", string.Empty) + "$";

			if (VariableAlreadyExists(CurrentVariable.Name))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.ThisNameAlreadyExists, false);
                return false;
            }

            return true;
		}

		public override bool Release () {
			if (!base.Release ()) {
				return false;
			}
			
			CurrentVariable.RemoveObserver(this, "Name", IntPtr.Zero);
			CurrentVariable.RemoveObserver(this, "Value", IntPtr.Zero);
			return true;
		}

	    private bool VariableAlreadyExists(string varName) {
			if (CurrentVariables == null) {
				return false;
			}

			if (previousValue != null) 
			{
				// Keeping the edited variable's own name, in any letter case, counts as free.
				if (string.Equals(previousValue.Name, varName, StringComparison.CurrentCultureIgnoreCase)) 
				{
					return false;
				}
			}

	        foreach (OptionVariableModel checkVariable in CurrentVariables) {
				if (string.Equals (checkVariable.Name, varName, StringComparison.CurrentCultureIgnoreCase)) {
					return true;
				}
			}

			// Trim('$') removes only leading and trailing $, so "$X$" becomes "X", which is
			// compared case-sensitively with the known variable names.
			string trimInputName = CurrentVariable.Name.Trim ('$'); //allow $ and not formatted variables
			//Test all variables
			if (VariableManager.Variables.Any (c => c.Name == trimInputName)) {
			    return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts only A to Z; an empty string passes because the loop never runs, so ValidateName
		/// checks emptiness separately.
		/// </summary>
		private bool IsValidName(string input) {
			foreach (char c in input)
			{
				if (!"ABCDEFGHIJKLMNOPQRSTUVWXYZ".Contains(c))
				{
					return false;
				}
			}

			return true;
	    }

		private void ValidateName () {
			// Upper-casing first lets lower-case letters pass; "ab1" fails on '1' and turns the
			// field red.
			bool isOk = IsValidName (CurrentVariable.Name.ToUpper ());
			if (isOk) {
				txtName.TextColor = NSColor.ControlText;
			} else {
				txtName.TextColor = NSColor.Red;
			}
			// A name of only spaces fails both the blank check and the letter check.
			DialogHost.OKButton.Enabled = !string.IsNullOrEmpty (CurrentVariable.Name.Trim ()) && !string.IsNullOrEmpty (CurrentVariable.Value.Trim ()) && isOk;
		}
        /// <summary>
        /// Formatter that passes typed text through unchanged as the object value and displays
        /// values upper-cased.
        /// </summary>
        private class CustomVariableNameFormatter : NSFormatter
        {

	        [Export("getObjectValue:forString:errorDescription:")]
	        private bool GetObjectValue(IntPtr obj, string value, IntPtr error)
            {
				NSObject ptrValue = Extensions.ToNSString(value);
		        // The NSString is retained, then autoreleased, before its handle is written to the
		        // out pointer, so it stays alive until the autorelease pool drains.
		        System.Runtime.InteropServices.Marshal.WriteIntPtr(obj, ptrValue.DangerousRetain().DangerousAutorelease().Handle);
		        return true;
            }

	        public override string StringFor(NSObject value)
            {
				if (value == null)
                {
					// A null value is displayed as an empty string.
					return string.Empty;
				}

		        return value.ToString().ToUpper();
	        }
        }
    }
}
