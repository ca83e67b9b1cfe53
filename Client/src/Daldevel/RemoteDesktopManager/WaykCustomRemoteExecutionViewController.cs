using Daldevel;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using AppKit;
using System.Timers;
using Client;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykCustomRemoteExecutionViewController")]
	partial class WaykCustomRemoteExecutionViewController : BaseViewController
	{
		private readonly EmbeddedWaykViewController embeddedWaykViewController;
		private readonly WaykSharee.WaykSharee _sharee;

		public WaykCustomRemoteExecutionViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykCustomRemoteExecutionViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the WaykCustomRemoteExecutionView nib and takes the sharee from the embedded
		/// controller that owns this screen.
		/// </summary>
		public WaykCustomRemoteExecutionViewController (EmbeddedWaykViewController embeddedWaykViewController) : base("WaykCustomRemoteExecutionView", NSBundle.MainBundle)
		{
			this.embeddedWaykViewController = embeddedWaykViewController;
			this._sharee = embeddedWaykViewController.Sharee;
		}

		/// <summary>
		/// Casts the loaded root view to the custom view type. This throws if the nib root has
		/// another type.
		/// </summary>
		public new WaykCustomRemoteExecutionView View { get => (WaykCustomRemoteExecutionView)base.View; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			this.lblExecutionType.StringValue = "Execution Type";
			this.cbType.RemoveAllItems ();
			// Only labels whose translation matches an enum member name once spaces are removed
			// are added, so a translation that does not match a member name is left out of the
			// list.
			var waykTypes = Enum.GetNames (typeof (WaykExecType));
			var lang = new string [] {
				this._sharee.T ("common.run"),    // CommandLine,
				this._sharee.T ("common.command"),// Command,
				this._sharee.T ("common.process"),// Process,
				this._sharee.T ("common.file"),   // Batch,
				this._sharee.T ("common.script"), // Powershell
			};
			foreach (var s in lang) {
				if (waykTypes.Contains (s.Replace (" ", string.Empty))) {
					this.cbType.AddItem (s);
				}
			}

			// The starting panels match the run and command kinds, which show only the text field.
			this.cvTextfield.Hidden = false;
			this.cvProcess.Hidden = true;
			this.cvBatch.Hidden = true;
			this.rbScript.State = NSCellStateValue.On;

			this.cbType.Activated += CbType_Activated;
			this.rbScript.Activated += RbScript_Activated;
			this.rbCommand.Activated += RbCommand_Activated;
			this.btnOpen.Activated += BtnOpen_Activated;
			this.btnExecute.Activated += BtnExecute_Activated;
		}

		/// <summary>
		/// Kinds are compared by their translated title, so each label must equal the _sharee.T
		/// result used in AwakeFromNib.
		/// </summary>
		private void OnUpdateForCommandType()
		{
			if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.run") ||
				this.cbType.TitleOfSelectedItem == this._sharee.T ("common.command")) {
				this.cvTextfield.Hidden = false;
				this.cvProcess.Hidden = true;
				this.cvBatch.Hidden = true;
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.process")) {
				this.cvTextfield.Hidden = true;
				this.cvProcess.Hidden = false;
				this.cvBatch.Hidden = true;
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.file") ||
					   this.cbType.TitleOfSelectedItem == this._sharee.T ("common.script")) {
				this.cvTextfield.Hidden = true;
				this.cvProcess.Hidden = true;
				this.cvBatch.Hidden = false;
			}
		}

		void OnExecute ()
		{
			var cmd = new EmbeddedWaykViewController.RemoteCommand ();
			// The pending command is set before any Send call, so the embedded controller already
			// holds it when the send runs.
			this.embeddedWaykViewController.PendingRemoteCommand = cmd;

			// If no title matches, the pending command is still replaced but nothing is sent.
			if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.run")) {
				cmd.Type = WaykExecType.CommandLine;
				cmd.Command = this.txtCommand.StringValue;
				this._sharee.SendRun (this.txtCommand.StringValue);
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.command")) {
				cmd.Type = WaykExecType.Command;
				cmd.Command = this.txtCommand.StringValue;
				var start = this._sharee.SendCommand (this.txtCommand.StringValue);
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.process")) {
				cmd.Type = WaykExecType.Process;
				cmd.Command = this.txtFilename.StringValue;
				var start = this._sharee.SendStartProcess (this.txtFilename.StringValue, this.txtParams.StringValue, this.txtDirectory.StringValue);
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.file")) {
				cmd.Type = WaykExecType.Batch;
				cmd.Command = this.txtFilenameBatch.StringValue;
				var start = this._sharee.SendBatch (this.txtFilenameBatch.StringValue);
			} else if (this.cbType.TitleOfSelectedItem == this._sharee.T ("common.script")) {
				cmd.Type = WaykExecType.PowerShell;
				cmd.Command = this.txtFilenameBatch.StringValue;
				var start = this._sharee.SendPowerShell (this.txtFilenameBatch.StringValue);
			}
		}

		void OnSelectBatch ()
		{
			var dlg = new NSOpenPanel () { Level = AppKit.NSWindowLevel.ModalPanel };
			// RunModal returns 1 when the user confirms. Only the first chosen file is used.
			if (dlg.RunModal () == 1) {
				this.txtFilenameBatch.StringValue = dlg.Filenames [0];
			}
		}

		/// <summary>
		/// Turns the other radio button off so both are never on at once.
		/// </summary>
		void OnFlipTextExecutionType ()
		{
			if (this.rbScript.State == NSCellStateValue.On) {
				this.rbCommand.State = NSCellStateValue.Off;
			} else {
				this.rbScript.State = NSCellStateValue.Off;
			}
		}
	}
}
