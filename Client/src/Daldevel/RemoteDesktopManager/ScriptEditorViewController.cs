/*
 * Hosts an AppleScript editor in a dialog. The caller sets Script before the view loads,
 * AwakeFromNib puts it into the editor and highlights it, and OnBeforeOKClick copies the edited
 * text back into Script for the caller to read after OK. Compile asks the native helper for a
 * highlighted string and replaces the editor text with it, or reports errors on request.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;

using Client;
using Client.Controls;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	#region ScriptEditorViewController

	[Register("ScriptEditorViewController")]
	public class ScriptEditorViewController : BaseViewController
	{
		#region Member

		string _script;
		#endregion
		#region Constructor
		public ScriptEditorViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public ScriptEditorViewController (NSCoder coder) : base(coder)
		{
		}
		public ScriptEditorViewController ()
			: base("ScriptEditorView", NSBundle.MainBundle)
		{
		}
		#endregion

		public string Script
		{
			get{ return this._script; }
			set{ this._script = value; }
		}

		public new ScriptEditorView View
		{
			get{ return (ScriptEditorView)base.View; }
		}
		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			DialogHost.OKButton.Title = UIResources.butSave;
			seEditor.Source = Script;
			// Highlights silently, so a script that fails to compile still opens without a
			// message.
			Compile (false);

			seEditor.AutomaticQuoteSubstitutionEnabled = false;
			seEditor.AutomaticDashSubstitutionEnabled = false;
			seEditor.UsesScriptAssistant = true;
		}
	
		public override bool OnBeforeOKClick ()
		{
			// Captured before the base check, so Script holds the editor text whatever the base
			// returns.
			this.Script = seEditor.Source;
			return base.OnBeforeOKClick ();
		}

		[Outlet]
		RDMOSAScriptView seEditor { get; set; }
		[Action("butCompileClick:")]
		void butCompileClick(NSObject sender)
		{
			Compile (true);
		}

		public void Compile(bool showErrorMessage = true)
		{
			var operand = seEditor.Source;
			NSDictionary errInfo = null;
			Foundation.NSAttributedString attrString = NativeHelper.NativeHelper.SyntaxHighlightScript (operand, ref errInfo);
			// Error info wins: on a compile error the editor text stays untouched even if a string
			// came back.
			if (errInfo != null) {
				if (showErrorMessage) {
					string message = errInfo.ObjectForKey (FoundationConstants.NSAppleScriptErrorMessage).ToString ();
					Kernel.UIService.ShowMessage("Your script contain some errors:\n" + message);
				}

			} else if (attrString != null) {
				seEditor.TextStorage.SetString (attrString);
			} else if (showErrorMessage) {
				Kernel.UIService.ShowMessage (MsgResources.UnknownError);
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.seEditor != null) {
				this.seEditor.Dispose();
				this.seEditor = null;
			}
		}
	}
	#endregion
}
