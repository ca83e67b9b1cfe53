/*
 * Hosts one embedded connection view as a tab page and exposes its connection, engine, title and
 * close rule. Setting IsRecording or IsBroadcasting redraws the header, which is looked up through
 * EmbeddedViewManager.GetTabHeader. The title gets a suffix built from the recording, read-only,
 * status text and broadcasting state. The icon gets a recording overlay. Both depend on the
 * configured visual indicator mode.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;
using IFormConnectionContainer = Client.Interfaces.IFormConnectionContainer;

namespace Client.Views.Controls
{
    public class TabPage : Gtk.Box, IFormConnectionContainer, IForm, IEmbeddedConnectionConnected
    {
        private bool isBroadcasting;
        private bool isRecording;

        private Gdk.Pixbuf image;

        public TabPage(IEmbeddedView view) : base(Gtk.Orientation.Horizontal, 0)
        {
            EmbeddedView = view;
            StartTime = DateTime.Now;
            // The view must also be a Gtk.Widget, and it fills the whole page.
            PackStart((Gtk.Widget)view, true, true, 0);
        }

        public IForm ActiveMdiChild { get; }

        public bool CanClose => EmbeddedView.CanClose;

        public IEmbeddedView EmbeddedView { get; }

        public bool IsBroadcasting
        {
            get => isBroadcasting;
            // Each assignment redraws both the title and the icon, even when the value has not
            // changed.
            set
            {
                isBroadcasting = value;
                SetDisplayedTitle();
                SetDisplayedImage();
            }
        }

        public bool IsRecording
        {
            get => isRecording;
            set
            {
                isRecording = value;
                SetDisplayedTitle();
                SetDisplayedImage();
            }
        }

        public Connection Connection => EmbeddedView.Connection;

        public ConnectionEngine Engine => EmbeddedView.Engine;

        public bool HasEmbeddedView => EmbeddedView != null;

        public int TabPageIndex { get; }

        public bool IsConnected { get; set; }

        public TabHeader Header { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public bool IsMinimised => throw new NotSupportedException();

        public IEnumerable<IForm> MdiChildren { get; }

        public DateTime StartTime { get; }

        public string Title => EmbeddedView.Title;

        public Gdk.Pixbuf Image
        {
            get => image;
            set => image = value;
        }

        public void ActivateMdiChild(IForm form)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Redraws both parts of the header from the current flags, options and connection state,
        /// without changing any flag.
        /// </summary>
        public void ResetHeader()
        {
            SetDisplayedImage();
            SetDisplayedTitle();
        }

        private void SetDisplayedImage()
        {
            // Only the thumbnail modes change the icon. A null overlay removes the recording mark
            // once recording stops.
            switch (OptionManager.Options.SessionRecordingVisualIndicatorMode)
            {
                case SessionRecordingVisualIndicatorMode.TitleBarAndThumbnail:
                case SessionRecordingVisualIndicatorMode.ThumbnailOnly:
                    EmbeddedViewManager.GetTabHeader(this).SetOverlay(IsRecording ? ImageResources.GetSvgSmallImage(SvgNames.RecordingOverlay) : null);
                    break;
            }
        }

        /// <summary>
        /// Builds the suffix passed to TabHeader.ChangeTextSuffix. For example, with no recording,
        /// not read-only, StatusText "Busy" and no broadcast, the suffix is " Busy", so the header
        /// shows the title, two spaces, then "Busy".
        /// </summary>
        private void SetDisplayedTitle()
        {
            string add = string.Empty;
            // The recording label is added only in the two title bar modes; ThumbnailOnly leaves
            // it empty.
            switch (OptionManager.Options.SessionRecordingVisualIndicatorMode)
            {
                case SessionRecordingVisualIndicatorMode.TitleBarAndThumbnail:
                    add = IsRecording ? UIResources.lblRec : string.Empty;
                    break;
                case SessionRecordingVisualIndicatorMode.TitleBarOnly:
                    add = IsRecording ? UIResources.lblRec : string.Empty;
                    break;
            }

            EmbeddedViewManager.GetTabHeader(this).ChangeTextSuffix(add +
                (Connection.IsReadOnly ? UIResources.gbEmbeddedRDPViewOnly : string.Empty) +
                (!string.IsNullOrEmpty(Connection.StatusText) ? " " + Connection.StatusText : string.Empty) +
                (IsBroadcasting ? " [" + UIResources.lblBroadcasting + "]" : string.Empty));
        }
    }
}
