/*
 * Wraps an embedded view as a tab page and passes through its connection, title and close rule.
 * Setting IsBroadcasting or IsRecording rebuilds the header's text suffix and, depending on the
 * recording indicator option, its overlay image. ActivateMdiChild and IsMinimised throw
 * NotSupportedException.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views.Controls
{
    public class TabPage : Box, IFormConnectionContainer, IEmbeddedConnectionConnected
    {
        private bool isBroadcasting;
        private bool isRecording;

        /// <summary>
        /// The view must be an EventBox, or the cast throws InvalidCastException; StartTime records
        /// when the page was created.
        /// </summary>
        public TabPage(IEmbeddedView view) : base(Orientation.Horizontal, 0)
        {
            EmbeddedView = view;
            StartTime = DateTime.Now;
            var viewWidget = (EventBox)view;
            PackStart(viewWidget, true, true, 0);
        }

        public IForm ActiveMdiChild { get; }

        public bool CanClose => EmbeddedView.CanClose;

        public IEmbeddedView EmbeddedView { get; }

        /// <summary>
        /// Both setters refresh the header even when the value does not change.
        /// </summary>
        public bool IsBroadcasting
        {
            get => isBroadcasting;
            set
            {
                isBroadcasting = value;
                this.SetDisplayedTitle();
                this.SetDisplayedImage();
            }
        }

        public bool IsRecording
        {
            get => isRecording;
            set
            {
                isRecording = value;
                this.SetDisplayedTitle();
                this.SetDisplayedImage();
            }
        }

        public Connection Connection => EmbeddedView.Connection;

        public bool HasEmbeddedView => EmbeddedView != null;

        public int TabPageIndex { get; }

        public bool IsConnected { get; set; }

        public TabHeader Header { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public bool IsMinimised => throw new NotSupportedException();

        public IEnumerable<IForm> MdiChildren { get; }

        public DateTime StartTime { get; }

        public string Title => EmbeddedView.Title; 

        public void ActivateMdiChild(IForm form)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the Picture and TitleAndPicture modes touch the image, so in other modes an
        /// existing overlay is left as it is.
        /// </summary>
        private void SetDisplayedImage()
        {
            var mode = OptionManager.Options.SessionRecordingVisualIndicatorMode;

            if(mode == SessionRecordingVisualIndicatorMode.Picture || mode == SessionRecordingVisualIndicatorMode.TitleAndPicture)
            {
                TabHeader header = this.GetTabHeader();
                header.SetOverlay(IsRecording ? ImageResources.RecordingOverlaySmall : null);
            }
        }

        private void SetDisplayedTitle()
        {
            String recordPrefix = string.Empty;

            SessionRecordingVisualIndicatorMode mode = OptionManager.Options.SessionRecordingVisualIndicatorMode;
            if (mode == SessionRecordingVisualIndicatorMode.TitleAndPicture || mode == SessionRecordingVisualIndicatorMode.Title)
            {
                recordPrefix = IsRecording ? UIResources.lblRec: string.Empty;
            }

            TabHeader header = this.GetTabHeader();
            // The suffix joins the recording label, the view-only label, the status text and a
            // bracketed broadcasting label, and only the last two get a leading space. A page that
            // is not recording, not read-only, not broadcasting and has no status text gets an
            // empty suffix, so its title shows alone.
            header.ChangeTextSuffix($"{recordPrefix}{(Connection.IsReadOnly ? UIResources.gbEmbeddedRDPViewOnly : string.Empty)}{(!string.IsNullOrEmpty(Connection.StatusText) ? " " + Connection.StatusText : string.Empty)}{(IsBroadcasting ? " [" + UIResources.lblBroadcasting + "]" : string.Empty)}");
        }
    }
}
