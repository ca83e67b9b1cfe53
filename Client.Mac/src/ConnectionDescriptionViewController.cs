/*
 * Shows the selected entry's description either as text in a read-only text view hosted by a
 * scroll view, or as a page in a web view. When the connection model changes, both the text and
 * the URL are reloaded from the connection, or both are cleared when there is no model, and then
 * FixViewState pops the current child view and passes ShowDescriptionView as the completion. The
 * last shown attributed string and URL are kept in fields so that unchanged rich text is not set
 * again.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;
using WebKit;
using WebView = WebKit.WebView;

using Daldevel.Mac;
using Daldevel.Utils;

using Client;
using Client.Controls;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionDescriptionViewController : ConnectionModelViewController
	{
		/// <summary>
		/// Hosts the text view as its document view, so long descriptions scroll vertically.
		/// </summary>
		private readonly NSScrollView descriptionTextScrollView = new NSScrollView();
		private readonly NSTextView descriptionTextView = new NSTextView();
		private readonly WebView descriptionWebView = new WebView();
		/// <summary>
		/// URL from the most recent load; reset to empty whenever the description mode is not Url.
		/// </summary>
		private string lastDescriptionUrl;
		/// <summary>
		/// Compared with each newly converted value so unchanged rich text is not set again; reset
		/// to the empty attributed string whenever plain text or nothing is shown.
		/// </summary>
		private NSAttributedString lastDescriptionRtf;

		public ConnectionDescriptionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionDescriptionViewController(NSCoder coder) : base(coder)
		{
		}

		public ConnectionDescriptionViewController() : base()
		{
		}

		#region Properties

		/// <summary>
		/// Casts base.View, so it relies on LoadView having set an RDMBaseView.
		/// </summary>
		public new Client.Controls.RDMBaseView View
		{
			get { return (Client.Controls.RDMBaseView)base.View; }
		}

		#endregion

		#region Methods

		public override void LoadView()
		{
			var view = new Client.Controls.RDMBaseView(ObjectHelper.NSZeroRect);
			view.BackgroundColour = ColorConstants.DefaultBackground;
			view.Text = Resources.SelectSessionTemplateToEdit.ToNSString();

			// descriptionTextView

			descriptionTextView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;

			// Read-only, grows with its content in both directions, and keeps a 2-point inset
			// around the text.
			descriptionTextView.Editable = false;
			descriptionTextView.VerticallyResizable = true;
			descriptionTextView.HorizontallyResizable = true;
			descriptionTextView.TextContainerInset = new CoreGraphics.CGSize(2, 2);

			// descriptionTextScrollView

			descriptionTextScrollView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;

			descriptionTextScrollView.HasVerticalScroller = true;
			descriptionTextScrollView.BorderType = NSBorderType.NoBorder;
			descriptionTextScrollView.ContentView.DocumentView = descriptionTextView;

			// descriptionWebView

			descriptionWebView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;

			base.View = view;
		}

		protected override void ConnectionDidChange()
		{
			base.ConnectionDidChange();

			if (ConnectionModel != null)
			{
				var connection = ConnectionModel.Connection;
				LoadDescriptionRtf(connection);
				LoadDescriptionUrl(connection);
			}
			else
			{
				ClearDescriptionRtf();
				ClearDescriptionUrl();
            }

			FixViewState();
		}

		private void LoadDescriptionRtf(Connection connection)
		{
			if (descriptionTextView == null)
				return;

			// Starts empty so that every mode other than Rtf falls through to the plain
			// description.
			string rtf = string.Empty;
			var description = connection.Description;

			if (connection.DescriptionMode == DescriptionMode.Rtf)
				rtf = connection.DescriptionRtf;

			if (connection.ConnectionType == ConnectionType.Document)
			{
				if (connection.Document.DocumentType == DocumentConnectionType.RichText)
				{
					// A rich text document's exported contents are used as preview only when it has
					// neither formatted nor plain description text, so the entry's own description
					// always takes priority.
					if (string.IsNullOrEmpty(rtf) && string.IsNullOrEmpty(description))
					{
						if (connection.Document.AllowPreview)
						{
							rtf = Kernel.DocumentTypeService.ExportDocumentToString(connection);
                        }
					}
				}
			}

			// Example: mode is not Rtf and Description is "abc", so "abc" is shown in the control
			// text colour; the cached value is reset so that a later rich text load is never
			// skipped as unchanged.
			if (string.IsNullOrEmpty(rtf))
			{
				descriptionTextView.TextStorage.SetString(new NSAttributedString(StringUtils.NullToEmpty(description), NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
				lastDescriptionRtf = StringHelper.NSAttributedStringEmpty;
			}
			else
			{
				var newRtf = rtf.ToNSAttributedString();
				// Skips SetString when the new value compares equal to the last one shown.
				if (lastDescriptionRtf != newRtf)
				{
					descriptionTextView.TextStorage.SetString(newRtf);
					lastDescriptionRtf = newRtf;
				}
			}
		}

		private void LoadDescriptionUrl(Connection connection)
		{
			if (descriptionWebView == null)
				return;

			// Cleared before the mode check so a URL from a previous connection is not kept.
			lastDescriptionUrl = string.Empty;

			if (connection.DescriptionMode == DescriptionMode.Url)
				lastDescriptionUrl = connection.DescriptionUrlFormatted;

			// No URL (mode not Url, or an empty formatted URL) blanks the web view instead of
			// navigating.
			if (string.IsNullOrEmpty(lastDescriptionUrl))
			{
				ClearDescriptionUrl();
				return;
			}

			descriptionWebView.Navigate(lastDescriptionUrl);
		}

		private void ClearDescriptionRtf()
		{
			if (descriptionTextView == null)
				return;

			lastDescriptionRtf = StringHelper.NSAttributedStringEmpty;
			descriptionTextView.TextStorage.SetString(StringHelper.NSAttributedStringEmpty);
		}

		private void ClearDescriptionUrl()
		{
			if (descriptionWebView == null)
				return;

			// Avoids navigating to about:blank again when it is already loaded.
			if (descriptionWebView.MainFrameUrl != null && descriptionWebView.MainFrameUrl == ObjectHelper.AboutBlank)
				return;
			descriptionWebView.Navigate(ObjectHelper.AboutBlank);
		}

		private void FixViewState()
		{
			View.PopChildView(RDMChildViewAnimationEffect.None, ShowDescriptionView);
		}

		#endregion

	}
}
