/*
 * Prompts for a session recording file name: the suggested name given to the constructor is shown,
 * and a prefix typed by the user is joined in front of it. FullFileName is the value callers read;
 * AwakeFromNib sets it to the suggested name and it is rebuilt each time Prefix changes. Each
 * property write raises key-value notifications so bound fields update.
 */
using System;
using System.Drawing;

using AppKit;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SessionRecordingFileNamePromptViewController")]
	public class SessionRecordingFileNamePromptViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the string constructor; the handle and coder constructors leave it null.
        /// </summary>
        private readonly string _fileName;
        private string _fullFileName;
        private string _prefix;

        public SessionRecordingFileNamePromptViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SessionRecordingFileNamePromptViewController(NSCoder coder) : base(coder)
        {
        }

        public SessionRecordingFileNamePromptViewController(string customFileName) : base(nameof(SessionRecordingFileNamePromptViewController), NSBundle.MainBundle)
        {
            _fileName = customFileName;
        }
        
        [Export("fullFileName")]
        public string FullFileName
        {
            get => _fullFileName;
            set
            {
                WillChangeValue("fullFileName");
                _fullFileName = value;
                DidChangeValue("fullFileName");
            }
        }

        [Export("fileName")]
        private string FileName => _fileName;

        [Export("prefix")]
        private string Prefix
        {
            get => _prefix;
            set
            {
                WillChangeValue("prefix");
                _prefix = value;
                DidChangeValue("prefix");
                // Runs after the prefix notification, so observers of prefix see that change
                // before fullFileName changes.
                UpdateFilename();
            }
        }

        public new SessionRecordingFileNamePromptView View => (SessionRecordingFileNamePromptView)base.View;
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Title = UIResources.FrmSessionRecordingCustomPrompt_WizardTitle; 
            hvHeader.Image = ImageResources.RibbonRecordLarge;
          

            // Shows the suggested name unchanged until a prefix is entered.
            FullFileName = _fileName;
        }

        private void UpdateFilename()
        {
            // Example: prefix "Rec_" and file name "session1" give "Rec_session1"; a null part
            // counts as empty in string concatenation.
            FullFileName = Prefix + FileName;
        }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
