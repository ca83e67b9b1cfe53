using System;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business.Plugin.Wayk;
using Daldevel.RemoteDesktopManager.Business.Plugin.Wayk.WaykDen.Communication;
using WaykSharee;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Screen for running a console line, a command, a process, a batch file or a PowerShell script
	/// on the remote side, adding each request to the embedded controller's command list.
	/// </summary>
	[Register("WaykCustomRemoteExecutionViewController")]
	public class WaykCustomRemoteExecutionViewController : Client.BaseViewController
	{
		private readonly EmbeddedWaykViewController embeddedWaykViewController;
		private readonly WaykSharee.WaykSharee sharee;

		public WaykCustomRemoteExecutionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaykCustomRemoteExecutionViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Only this constructor sets the embedded controller and sharee; a view built through the
		/// handle or coder constructors leaves both null, and AwakeFromNib then fails on sharee.
		/// </summary>
		public WaykCustomRemoteExecutionViewController(EmbeddedWaykViewController embeddedWaykViewController) : base("WaykCustomRemoteExecutionView", NSBundle.MainBundle)
		{
			this.embeddedWaykViewController = embeddedWaykViewController;
			this.sharee = embeddedWaykViewController.Sharee;
		}

		[Outlet]
		private AppKit.NSButton btnExecute { get; set; }

		[Outlet]
		private AppKit.NSButton btnOpen { get; set; }

		[Outlet]
		private AppKit.NSPopUpButton cbType { get; set; }

		[Outlet]
		private AppKit.NSView cvBatch { get; set; }

		[Outlet]
		private AppKit.NSView cvCommand { get; set; }

		[Outlet]
		private AppKit.NSView cvProcess { get; set; }

		[Outlet]
		private AppKit.NSView cvTextfield { get; set; }

		[Outlet]
		private AppKit.NSTextField lblDirectory { get; set; }

		[Outlet]
		private AppKit.NSTextField lblExecutionType { get; set; }

		[Outlet]
		private AppKit.NSTextField lblFilename { get; set; }

		[Outlet]
		private AppKit.NSTextField lblParams { get; set; }

		[Outlet]
		private AppKit.NSButton rbCommand { get; set; }

		[Outlet]
		private AppKit.NSButton rbScript { get; set; }

		[Outlet]
		private AppKit.NSTextField txtCommand { get; set; }

		[Outlet]
		private AppKit.NSTextField txtDirectory { get; set; }

		[Outlet]
		private AppKit.NSTextField txtFilename { get; set; }

		[Outlet]
		private AppKit.NSTextField txtFilenameBatch { get; set; }

		[Outlet]
		private AppKit.NSTextField txtParams { get; set; }
		
		void ReleaseDesignerOutlets()
		{
			if (btnExecute != null) {
				btnExecute.Dispose();
				btnExecute = null;
			}

			if (btnOpen != null) {
				btnOpen.Dispose();
				btnOpen = null;
			}

			if (cbType != null) {
				cbType.Dispose();
				cbType = null;
			}

			if (cvBatch != null) {
				cvBatch.Dispose();
				cvBatch = null;
			}

			if (cvCommand != null) {
				cvCommand.Dispose();
				cvCommand = null;
			}

			if (cvProcess != null) {
				cvProcess.Dispose();
				cvProcess = null;
			}

			if (cvTextfield != null) {
				cvTextfield.Dispose();
				cvTextfield = null;
			}

			if (lblDirectory != null) {
				lblDirectory.Dispose();
				lblDirectory = null;
			}

			if (lblExecutionType != null) {
				lblExecutionType.Dispose();
				lblExecutionType = null;
			}

			if (lblFilename != null) {
				lblFilename.Dispose();
				lblFilename = null;
			}

			if (lblParams != null) {
				lblParams.Dispose();
				lblParams = null;
			}

			if (rbCommand != null) {
				rbCommand.Dispose();
				rbCommand = null;
			}

			if (rbScript != null) {
				rbScript.Dispose();
				rbScript = null;
			}

			if (txtCommand != null) {
				txtCommand.Dispose();
				txtCommand = null;
			}

			if (txtDirectory != null) {
				txtDirectory.Dispose();
				txtDirectory = null;
			}

			if (txtFilename != null) {
				txtFilename.Dispose();
				txtFilename = null;
			}

			if (txtFilenameBatch != null) {
				txtFilenameBatch.Dispose();
				txtFilenameBatch = null;
			}

			if (txtParams != null) {
				txtParams.Dispose();
				txtParams = null;
			}
		}

		public new WaykCustomRemoteExecutionView View
		{
			get { return (WaykCustomRemoteExecutionView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			lblExecutionType.StringValue = "Execution type";

			// Items are rebuilt from scratch, so a second awake does not duplicate entries.
			this.cbType.RemoveAllItems();
	
			var items = new[]
			{
				sharee.T("Wayk.ConnectOption.RunInConsole"),
				sharee.T("Wayk.ConnectOption.RunCommandInConsole"),
				sharee.T("Wayk.ConnectOption.StartProcess"),
				sharee.T("Wayk.ConnectOption.RunBatch"),
				sharee.T("Wayk.ConnectOption.RunPowerShell")
			};

			foreach (var item in items)
			{
				this.cbType.AddItem(item);
			}

			// Matches the first menu entry, whose console types use the single text field.
			this.cvTextfield.Hidden = false;
			this.cvProcess.Hidden = true;
			this.cvBatch.Hidden = true;

			// Starts in script mode; RadioButtonUpdateUI keeps the two buttons exclusive from here
			// on.
			rbScript.State = NSCellStateValue.On;

			cbType.Activated += CbType_Activated;
			rbScript.Activated += RbScript_Activated;
			rbCommand.Activated += RbCommand_Activated;
			btnOpen.Activated += BtnOpen_Activated;
			btnExecute.Activated += BtnExecute_Activated;
		}

		/// <summary>
		/// Shows exactly one input panel for the selected type; a title matching none of the five
		/// labels leaves the panels unchanged.
		/// </summary>
		private void UpdateUI()
        {			
			// Comparison is against the translated label, so menu titles and these lookups must
			// come from the same sharee translations.
			if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunInConsole")
				|| cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunCommandInConsole"))
			{
				cvTextfield.Hidden = false;
				cvProcess.Hidden = true;
				cvBatch.Hidden = true;
			} 
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.StartProcess"))
			{
				cvTextfield.Hidden = true;
				cvProcess.Hidden = false;
				cvBatch.Hidden = true;
			}
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunBatch") 
					|| cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunPowerShell"))
			{
				cvTextfield.Hidden = true;
				cvProcess.Hidden = true;
				cvBatch.Hidden = false;
			}
		}

		/// <summary>
		/// Dispatches on the selected menu title; nothing is sent when no title matches.
		/// </summary>
		private void CallCommand()
        {
			if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunInConsole"))
            {
				var command = new EmbeddedWaykViewController.RemoteCommand();

				command.Type = WaykExecType.RunInConsole;
				command.Command = txtCommand.StringValue;
				// The session returned by the send call is stored so the log entry can be tied to
				// the remote run.
				command.Session = sharee.SendRun(txtCommand.StringValue);
				
				// Inserted at the front so the list keeps the newest command first.
				this.embeddedWaykViewController.Commands.Insert(0, command);
			}
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunCommandInConsole"))
			{
				var command = new EmbeddedWaykViewController.RemoteCommand();

				command.Type = WaykExecType.RunCommandInConsole;
				command.Command = txtCommand.StringValue;				
				command.Session = sharee.SendCommand(txtCommand.StringValue);

				this.embeddedWaykViewController.Commands.Insert(0, command);
			}
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.StartProcess"))
			{
				var command = new EmbeddedWaykViewController.RemoteCommand();

				command.Type = WaykExecType.StartProcess;
				command.Command = txtFilename.StringValue;	
				// Process launches take their values from the process panel, and Command records
				// the file name sent.
				command.Session = sharee.SendStartProcess(txtFilename.StringValue, txtParams.StringValue, txtDirectory.StringValue);

				this.embeddedWaykViewController.Commands.Insert(0, command);
			}
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunBatch"))
			{
				var command = new EmbeddedWaykViewController.RemoteCommand();

				command.Type = WaykExecType.RunBatch;
				command.Command = txtFilenameBatch.StringValue;
				// Batch and PowerShell both send the path chosen in the batch panel's file field.
				command.Session = sharee.SendBatch(txtFilenameBatch.StringValue);

				this.embeddedWaykViewController.Commands.Insert(0, command);
			}
			else if (cbType.TitleOfSelectedItem == sharee.T("Wayk.ConnectOption.RunPowerShell"))
			{
				var command = new EmbeddedWaykViewController.RemoteCommand();

				command.Type = WaykExecType.RunPowerShell;
				command.Command = txtFilenameBatch.StringValue;
				command.Session = sharee.SendPowerShell(txtFilenameBatch.StringValue);

				this.embeddedWaykViewController.Commands.Insert(0, command);
			}
		}

		/// <summary>
		/// Only the first selected file is used; on cancel the field keeps its old value.
		/// </summary>
		private void OpenFile()
        {
			var dlg = new NSOpenPanel();
			
			// Raised to the modal panel level so it is not hidden behind the remote session
			// window.
			dlg.Level = NSWindowLevel.ModalPanel;
			
			// 1 is the OK response of the panel.
			if (dlg.RunModal() == 1)
			{
				var url = dlg.Filenames[0];

				this.txtFilenameBatch.StringValue = url;
			}
		}

        /// <summary>
        /// Keeps the two buttons mutually exclusive: whichever one is still on wins and the other
        /// is switched off.
        /// </summary>
        private void RadioButtonUpdateUI()
		{
			if(rbScript.State == NSCellStateValue.On)
			{
				rbCommand.State = NSCellStateValue.Off;
			}
			else
			{
				rbScript.State = NSCellStateValue.Off;
			}
		}

		void CbType_Activated(object sender, EventArgs e)
		{
			UpdateUI();
		}

		void RbScript_Activated(object sender, EventArgs e)
		{
			RadioButtonUpdateUI();
		}

		void RbCommand_Activated(object sender, EventArgs e)
		{
			if (rbCommand.State == NSCellStateValue.On)
				rbScript.State = NSCellStateValue.Off;
			RadioButtonUpdateUI();
		}

		void BtnOpen_Activated(object sender, EventArgs e)
		{
			OpenFile();
		}

		void BtnExecute_Activated(object sender, EventArgs e)
		{
			CallCommand();
		}
    }
}
