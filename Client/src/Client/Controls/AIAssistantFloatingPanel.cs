/*
 * Builds a 400 by 600 floating panel that stays up when the app deactivates and takes key focus
 * only when a control needs it; a private delegate relays the native close notification as the
 * WillClosePanel event.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Controls
{
	public class AIAssistantFloatingPanel : NSPanel
	{
		/// <summary>
		/// Raised from the delegate's WillClose, with the panel itself as sender.
		/// </summary>
		public event EventHandler WillClosePanel;
		public AIAssistantFloatingPanel() : base(new CGRect(0, 0, 400, 600), 
			NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Resizable,
			NSBackingStore.Buffered,
			deferCreation: false)
		{
			Title = UIResources.lblAIAssistant;
			MinSize = new CGSize(300, 400);
			
			base.FloatingPanel = true;
			BecomesKeyOnlyIfNeeded = true;
			HidesOnDeactivate = false;
			
			base.Delegate = new PanelDelegate(this);
		}

		private class PanelDelegate : NSWindowDelegate
		{
			private readonly AIAssistantFloatingPanel panel;

			public PanelDelegate(AIAssistantFloatingPanel panel)
			{
				this.panel = panel;
			}

			public override void WillClose(Foundation.NSNotification notification)
			{
				panel.WillClosePanel?.Invoke(panel, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clearing the delegate here means no later close callback reaches the delegate
				// after disposal starts.
				Delegate = null;
			}
			base.Dispose(disposing);
		}
	}
}
