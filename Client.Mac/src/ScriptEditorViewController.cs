using System;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.NativeHelper;



namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Script editor view.
	/// </summary>
	[Register("ScriptEditorView")]
	public class ScriptEditorView : BaseView
	{
		#region Constructors
		public ScriptEditorView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ScriptEditorView(NSCoder coder) : base(coder)
		{
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	/// <summary>
	/// Script editor view controller.
	/// </summary>
	[Register("ScriptEditorViewController")]
	public class ScriptEditorViewController : BaseViewController
	{
		#region Properties
		[Outlet]
		RDMOSAScriptView seEditor {get;set;}

		private string script;
		public string Script
		{
			get
			{
				return this.script;
			}
			set
			{
				this.script = value;
			}
		}

		/// <summary>
		/// Set for a script that isn't AppleScript: the editor then doesn't compile it.
		/// </summary>
		public bool HideCompileBtn { get; set; }

		public ScriptEditorView View
		{
			get
			{
				return (ScriptEditorView)base.View;
			}
		}
		#endregion

		#region Constructors
		public ScriptEditorViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ScriptEditorViewController(NSCoder coder) : base(coder)
		{
		}

		public ScriptEditorViewController() : base("ScriptEditorView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// An editor of another language's script (PowerShell, ...), titled for it; its image goes with the title.
		/// </summary>
		public ScriptEditorViewController(Managers.ConnectionEngine engine, string title, Daldevel.Drawing.Image image) : base(engine, "ScriptEditorView", NSBundle.MainBundle)
		{
			this.Title = title;
		}
		#endregion

		#region Actions
		[Action("butCompileClick:")]
		void ButCompileClick(NSObject sender)
		{
			this.Compile();
		}
		#endregion

		#region Methods
		void ReleaseDesignerOutlets()
		{
			if (this.seEditor != null)
			{
				this.seEditor.Dispose();
				this.seEditor = null;
			}
		}

		/// <summary>
		/// Raises the after nib loaded event.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Source must be set before Compile, because Compile reads its input from the editor.
			this.DialogHost.OKButton.Title = UIResources.butSave;

			this.seEditor.Source = this.Script;
			// The first compile is silent, so opening a script with errors shows no message.
			if (!this.HideCompileBtn)
				this.Compile(false);
			this.seEditor.AutomaticQuoteSubstitutionEnabled = false;
			this.seEditor.AutomaticDashSubstitutionEnabled = false;
			this.seEditor.UsesScriptAssistant = true;
		}

		/// <summary>
		/// Raises the before ok click event.
		/// </summary>
		/// <returns>The before ok click.</returns>
		public override bool OnBeforeOKClick()
		{
			// The edited text is copied back so callers read the saved script from Script.
			this.Script = this.seEditor.Source;
			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// Compile Apple script code.
		/// </summary>
		/// <param name="showErrorMessage">If set to <c>true</c> show error message.</param>
		public void Compile(bool showErrorMessage = true)
		{
			var source = this.seEditor.Source;

			NSDictionary errorDict = null;
			var output = Daldevel.NativeHelper.NativeHelper.SyntaxHighlightScript(source, ref errorDict);
			// An error dictionary takes precedence; the editor text is kept so the user can
			// correct it.
			if (errorDict != null)
			{
				if (showErrorMessage)
				{
					var errorMessage = errorDict.ObjectForKey(FoundationConstants.NSAppleScriptErrorMessage);
					Kernel.UIService.ShowMessage("Error: " + errorMessage);
				}
			}
			else if (output != null)
			{
				((NSMutableAttributedString)this.seEditor.TextStorage).SetString(output);
			}
			else
			{
				if (showErrorMessage)
				{
					Kernel.UIService.ShowMessage(MsgResources.UnknownError);
				}
			}
		}
		#endregion
	}
}
