/*
 * Controller for a prompt that builds a session recording file name from a prefix the user types
 * and a fixed name. Key-value-observable properties exported as fullFileName, fileName and prefix
 * let nib bindings read and edit them. Setting prefix recomputes fullFileName as the prefix
 * followed by the fixed name. AwakeFromNib sets the header and shows the fixed name before any
 * prefix is entered.
 */
using System;
using Client;
using Core.Graphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SessionRecordingFileNamePromptViewController))]
    public class SessionRecordingFileNamePromptViewController : BaseViewController
    {
        readonly string fileName;
        string fullFileName;
        string prefix;

        public SessionRecordingFileNamePromptViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SessionRecordingFileNamePromptViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor sets the fixed name; the handle and coder constructors leave it
        /// null.
        /// </summary>
        public SessionRecordingFileNamePromptViewController(string customFileName) : base(nameof(SessionRecordingFileNamePromptViewController), NSBundle.MainBundle)
        {
            fileName = customFileName;
        }

        [Export("fullFileName")]
        public string FullFileName
        {
            get { return fullFileName; }
            // WillChangeValue and DidChangeValue around the write notify observers bound to
            // fullFileName, so the key must match the Export name.
            set
            {
                WillChangeValue("fullFileName");
                fullFileName = value;
                DidChangeValue("fullFileName");
            }
        }

        public new SessionRecordingFileNamePromptView View => (SessionRecordingFileNamePromptView)base.View;

        [Export("fileName")]
        string fileNameProperty
        {
            get
            {
                return fileName;
            }
        }

        [Export("prefix")]
        string prefixProperty
        {
            get
            {
                return prefix;
            }
            set
            {
                WillChangeValue("prefix");
                prefix = value;
                DidChangeValue("prefix");

                UpdateFileName();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = UIResources.FrmSessionRecordingCustomPrompt_WizardTitle;
            hvHeader.Image = ImageResources.RibbonRecordLarge;

            FullFileName = fileName;
        }

        private void UpdateFileName()
        {
            // String concatenation treats null as empty: prefix 'ops-' with name 'rec.mp4' gives
            // 'ops-rec.mp4', and a null prefix gives the name alone.
            FullFileName = prefixProperty + fileNameProperty;
        }

        #region OUTLETS 

        [Outlet]
        HeaderView hvHeader { get; set; }

        /// <summary>
        /// Disposes the header outlet and clears the reference so it is not used after release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        #endregion 
    }
}
