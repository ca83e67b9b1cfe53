using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class WaykCustomRemoteExecutionViewController
    {
        /// <summary>
        /// These handlers are attached in AwakeFromNib. Each one forwards to the matching private
        /// method in the main class file.
        /// </summary>
        private void CbType_Activated(object sender, EventArgs e)
        {
			this.OnUpdateForCommandType();
        }

        private void RbScript_Activated(object sender, EventArgs e)
        {
			this.OnFlipTextExecutionType();
        }

        private void RbCommand_Activated(object sender, EventArgs e)
        {
			this.OnFlipTextExecutionType();
        }

        private void BtnOpen_Activated(object sender, EventArgs e)
        {
			this.OnSelectBatch();
        }

        private void BtnExecute_Activated(object sender, EventArgs e)
        {
			this.OnExecute();
        }
    }
}
