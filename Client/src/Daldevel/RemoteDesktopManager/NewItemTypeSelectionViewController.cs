/*
 * Builds a small view in code with the application image and a message naming the current
 * connection. When it is shown as a dialog, the OK button is relabelled for a new sub-connection
 * and an extra "new entry" button is offered beside it. CurrentConnectionName must be set before
 * LoadView runs, because the message text is formatted once at load time. Clicking the extra
 * button only closes the dialog host.
 */
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Businesses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
	public class NewItemTypeSelectionViewController : Client.BaseViewController
    {
		private readonly NSButton _newEntryButton;

		private NSImageView _image;
        private NSTextField _presentationName;
		private string _currentConnectionName;

		public NewItemTypeSelectionViewController(IntPtr handle) : base(handle) { }
		[Foundation.Export("initWithCoder:")]
		public NewItemTypeSelectionViewController(Foundation.NSCoder coder) : base(coder) { }

		public NewItemTypeSelectionViewController() 
		{
			// The button is built with a zero frame because the dialog host lays it out through
			// AdditionalDialogControls. Its action selector must match the Export name on
			// OnNewEntryButtonClicked.
			_newEntryButton = new NSButton(ObjectHelper.NSZeroRect)
			{
				Title = UIResources.butNewEntry,
				Target = this,
				Action = new ObjCRuntime.Selector("butNewEntry_Click:"),
				BezelStyle = NSBezelStyle.Rounded,
				Bordered = true,
				Font = NSFont.SystemFontOfSize(13)
			};
			_newEntryButton.SetButtonType(NSButtonType.MomentaryPushIn);
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get { return new NSControl[] { _newEntryButton }; }
		}

		public string CurrentConnectionName
		{
			get { return _currentConnectionName; }
			set { _currentConnectionName = value; }
		}

		public override void LoadView()
        {
			var view = new Client.Controls.RDMBaseView(new CGRect(0, 0, 550, 80));
			view.PreferredSize = view.Frame.Size;

			var size = 48;
			// Centres the 48-point image vertically, for example (80 - 48) / 2 = 16 in the
			// 80-point-high view.
			_image = new NSImageView(new CGRect(17, (view.Bounds.Height - size) / 2, size, size)) { Image = ApplicationManager.Descriptor.ApplicationLarge };
            view.AddSubview(_image);
           
            // Places the text 5 points right of the image and keeps a 17-point right margin. With
            // an image right edge of 17 + 48 = 65, x is 70 and the width is 550 - 65 - 5 - 17 =
            // 463.
            _presentationName = new NSTextField(new CGRect(_image.Frame.Right + 5, _image.Frame.Y, view.Frame.Width - _image.Frame.Right - 5 - 17, 48))
            {
                Cell = new Client.VerticallyCenteredTextFieldCell(),
                StringValue = String.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, CurrentConnectionName),
                Font = NSFont.BoldSystemFontOfSize(13),
                Editable = false,
				Selectable = false,
				DrawsBackground = false,
				Bezeled = false
            };

            view.AddSubview(_presentationName);

            // DialogHost is only touched when the controller is hosted as a dialog.
            if (IsDialog)
            {
                DialogHost.OKButton.Title = UIResources.butNewSubConnection;
            }

			View = view;
        }
			
		[Foundation.Export("butNewEntry_Click:")]
        void OnNewEntryButtonClicked(Foundation.NSObject sender)
        {
            // Closes the host without going through the OK button.
            if (IsDialog)
            {
                DialogHost.Close();
            }
        }
    }
}
