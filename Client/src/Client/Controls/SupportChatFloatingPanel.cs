/*
 * A floating panel for the support chat that is titled, closable and resizable. It starts at 340
 * by 600 with a minimum size of 300 by 400. A private delegate holds the panel and forwards the
 * native WillClose notification to the WillClosePanel event. Dispose clears the delegate when
 * disposing.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Controls
{
    public class SupportChatFloatingPanel : NSPanel
    {
        public SupportChatFloatingPanel()
            : base(new CGRect(0, 0, 340, 600), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Resizable, NSBackingStore.Buffered, false)
        {
            Title = UIResources.lblDaldevelSupportChat;
            MinSize = new CGSize(300, 400);

            FloatingPanel = true;
            // Together with the next line, the panel becomes key only when a control needs it, and
            // stays visible when the application deactivates.
            BecomesKeyOnlyIfNeeded = true;
            HidesOnDeactivate = false;

            Delegate = new PanelDelegate(this);
        }

        public event EventHandler WillClosePanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Delegate = null;
            }

            base.Dispose(disposing);
        }

        private class PanelDelegate : NSWindowDelegate
        {
            private readonly SupportChatFloatingPanel panel;

            public PanelDelegate(SupportChatFloatingPanel panel)
            {
                this.panel = panel;
            }

            public override void WillClose(NSNotification notification)
            {
                panel.WillClosePanel?.Invoke(panel, EventArgs.Empty);
            }
        }
    }
}
