/*
 * Edits an AppleScript connection's settings: the user either points to a script file or keeps an
 * embedded script edited in a ScriptEditorViewController sheet. The two exported bool flags are
 * kept mutually exclusive for bindings. Only the embedded flag is stored in the connection model;
 * the file flag lives in the controller and is derived in AwakeFromNib. Browse actions write the
 * chosen paths straight into the connection model.
 */
using System;
using System.Windows.Forms;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	#region AppleScriptConnectionSettingsViewController
	
	[EditorForTypeDescriptor(typeof(Business.AppleScriptSessionToolConnectionTypeDescriptor))]
	[Register ("AppleScriptConnectionSettingsViewController")]
	public class AppleScriptConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Member

		#endregion
		#region Constructor
		public AppleScriptConnectionSettingsViewController (IntPtr handle) : base (handle)
		{

		}
		
		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public AppleScriptConnectionSettingsViewController (NSCoder coder) : base(coder)
		{
		}
		
		public AppleScriptConnectionSettingsViewController(Business.IConnectionTypeDescriptor descriptor)
			: base(descriptor, "AppleScriptConnectionSettingsView", NSBundle.MainBundle)
		{
		}
		#endregion

		private bool _isAppleScriptFile;

		[Export("isAppleScriptFile")]
		public bool IsAppleScriptFile
		{
			get { return _isAppleScriptFile; }
			set
			{
				// The Will/DidChangeValue pair brackets the write so bound controls refresh; the
				// nested setter call raises its own pair inside this one.
				WillChangeValue("isAppleScriptFile");
				_isAppleScriptFile = value;
				// Only true propagates. The other setter then receives false, which does not call
				// back, so the mutual calls stop after one step.
				if (value)
					IsEmbeddedScript = !value;
				DidChangeValue("isAppleScriptFile");
			}
		}

		[Export("isEmbeddedScript")]
		public bool IsEmbeddedScript
		{
			get { return this.ConnectionModel.Script.IsEmbeddedScript; }
			set
			{
				WillChangeValue("isEmbeddedScript");
				this.ConnectionModel.Script.IsEmbeddedScript = value;
				if (value)
					IsAppleScriptFile = !value;
				DidChangeValue("isEmbeddedScript");
			}
		}

		public new AppleScriptConnectionSettingsView View
		{
			get { return (AppleScriptConnectionSettingsView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			// With the embedded flag true this passes false, so the model is left unchanged.
			this.IsAppleScriptFile = !IsEmbeddedScript;

		}
		[Action("butBrowseClick:")]
		void butBrowseClick(NSObject sender)
		{
			var panel = new NSOpenPanel { CanChooseFiles = true, ReleasedWhenClosed = true };
			panel.AllowedFileTypes = FilterConsts.APPLESCRIPT_FILTER;
			panel.BeginSheet(this.View.Window, _ =>
				{
				// 1 is the panel's OK response; any other result leaves CommandLine as it was.
				if (_ == 1)
					ConnectionModel.CommandLine = panel.Url.Path;
			});
		}

		[Action("butBrowseFolderClick:")]
		void butBrowseFolderClick(NSObject sender)
		{
			DialogHelper.ShowOpenDirectoryPanel (false, true, _ =>
				{
				ConnectionModel.CommandLineWorkingDirectory = _ [0];
			});
		}

		[Action("butEditEmbeddedScriptClick:")]
		void butEditEmbeddedScriptClick (NSObject sender)
		{
			var controller = new ScriptEditorViewController ();
			controller.Script = this.ConnectionModel.Script.EmbeddedScript;
			// The edited text is copied back only on OK, so cancelling the sheet discards edits.
			if (DialogHelper.RunSheetForController (controller) == DialogResult.OK) {
				this.ConnectionModel.Script.EmbeddedScript = controller.Script;
			}
		}
	}
	#endregion
}
