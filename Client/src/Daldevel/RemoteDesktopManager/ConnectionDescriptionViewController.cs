/*
 * Shows the description of the selected connection. Each connection change fills a read-only text
 * view with rich or plain text and points a web view at the description URL, or blanks both when
 * no connection is selected. LoadView builds the root view and sets up the text, scroll and web
 * views. ConnectionDidChange then calls SetDescriptionTextView and SetDescriptionWebView, or the
 * two Clear methods, and finally pops the root view's child view. The last RTF shown is cached so
 * an unchanged description is not reloaded.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Mac.UI.Extensions;
using Daldevel.Utils;
using Client;
using Client.Controls;
using Daldevel.Mac.AddOn;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionDescriptionViewController : ConnectionModelViewController
	{
		#region Properties

		readonly NSScrollView scrollView = new NSScrollView ();
		readonly NSTextView textView = new NSTextView ();
		readonly WebView descriptionWebView = new WebView ();

	 
		string descriptionUrl;
		/// <summary>
		/// Last rich text placed in the text view; SetDescriptionTextView compares against it to
		/// skip reloads, and the plain-text and clear paths reset it to the empty attributed
		/// string.
		/// </summary>
		NSAttributedString currentDescriptionRtf;

		#endregion
		public ConnectionDescriptionViewController (nint handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public ConnectionDescriptionViewController (NSCoder coder) : base (coder)
		{
		}

		public ConnectionDescriptionViewController ()
		{

		}

		#region View handling

		/// <summary>
		/// Hides the base property to return the root view typed as RDMBaseView; the cast relies on
		/// LoadView having assigned one.
		/// </summary>
		public RDMBaseView View {
			get {
				return (RDMBaseView)base.View;
			}
		}

		public override void LoadView ()
		{
			var localView = new RDMBaseView (ObjectHelper.NSZeroRect) { 
				BackgroundColour = ColorConstants.DefaultBackground,
				Text = "Description".ToNSString(),
			};
			textView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;
			textView.Editable = false;
			textView.VerticallyResizable = true;
			textView.HorizontallyResizable = true;
			textView.TextContainerInset = new CoreGraphics.CGSize (2, 2);

			scrollView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;
			scrollView.HasVerticalScroller = true;
			scrollView.BorderType = NSBorderType.None;
			scrollView.ContentView.DocumentView = textView;

			descriptionWebView.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;


			base.View = localView;
		}
		#endregion

		#region Overrides

		protected override void ConnectionDidChange ()
		{
			base.ConnectionDidChange ();

			if (ConnectionModel != null) {
				SetDescriptionTextView (ConnectionModel.Connection);
				SetDescriptionWebView (ConnectionModel.Connection);
			} else {
				ClearTextView ();
				ClearWebView ();
			}

			OnSelectionChanged ();
		}

		#endregion

		#region Methods
		private void SetDescriptionTextView (Connection connection)
		{
			if (textView == null) {
				return;
			}

			var descriptionRtf = string.Empty;
			var description = connection.Description;

			//DescriptionMode: RichText
			if (connection.DescriptionMode == DescriptionMode.RichText) {
				descriptionRtf = connection.DescriptionRtf;
			}

			//Document
			if (connection.ConnectionType == ConnectionType.Document && connection.Document.DocumentType == DocumentConnectionType.Markdown) {
				if (string.IsNullOrEmpty (descriptionRtf) && string.IsNullOrEmpty (description) && connection.Document.AllowPreview) {
					descriptionRtf = Kernel.DocumentTypeService.ExportDocumentToString (connection);
				}
			}

			// A null description shows as empty text in the control text colour, and the cache is
			// reset so the next rich description is always applied.
			if (string.IsNullOrEmpty (descriptionRtf)) {	
				textView.TextStorage.SetString (new NSAttributedString (description.NullToEmpty (), NSDictionary.FromObjectAndKey (NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
				currentDescriptionRtf = StringHelper.NSAttributedStringEmpty;
			} else {
				var formatedRtf = descriptionRtf.ToNSAttributedString ();

				// Leaves the text storage alone when the converted RTF compares equal to the one
				// already shown.
				if (currentDescriptionRtf != formatedRtf) {
					textView.TextStorage.SetString (formatedRtf);
					currentDescriptionRtf = formatedRtf;
				}
			}
		}

		private void SetDescriptionWebView (Connection connection)
		{
			if (descriptionWebView == null) {
				return;
			}

			descriptionUrl = string.Empty;

			// Only URL mode supplies a URL; any other mode, or an empty formatted URL, blanks the
			// web view.
			if (connection.DescriptionMode == DescriptionMode.Url) {
				descriptionUrl = connection.DescriptionUrlFormatted;
			}

			if (string.IsNullOrEmpty (descriptionUrl)) {
				ClearWebView ();

			} else {
				descriptionWebView.Navigate (descriptionUrl);
			}
		}

		private void ClearTextView ()
		{
			if (textView == null) {
				return;
			}

			currentDescriptionRtf = StringHelper.NSAttributedStringEmpty;
			textView.TextStorage.SetString (StringHelper.NSAttributedStringEmpty);
		}

		private void ClearWebView ()
		{
			if (descriptionWebView == null) {
				return;
			}

			// Already blank, so the page is not reloaded.
			if (descriptionWebView.MainFrameUrl != null && descriptionWebView.MainFrameUrl == "about:blank") {
				return;
			}

			descriptionWebView.Navigate ("about:blank");
		}

		private void OnSelectionChanged ()
		{
			// Runs after every connection change, with no animation, so a child view shown for the
			// previous connection is removed.
			View.PopChildView (RDMChildViewAnimationEffect.None, OnChildViewPopped);
		}
		#endregion
	}
}
