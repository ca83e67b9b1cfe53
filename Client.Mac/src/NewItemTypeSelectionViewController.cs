/*
 * Builds, in code, a small view with the application icon and a prompt asking whether to create a
 * sub-connection of the current connection or a new session, and supplies an extra New Entry
 * button for the hosting dialog. When hosted as a dialog, the dialog's OK button is retitled for
 * the sub-connection choice, and the New Entry button closes the dialog.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public class NewItemTypeSelectionViewController : BaseViewController
	{
		readonly NSButton _newConnectionButton;
	    private NSImageView imgRDMIcon;
	    private NSTextField lblWindowTitle;
	    private string connectionName;

		public NewItemTypeSelectionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NewItemTypeSelectionViewController(NSCoder coder) : base(coder)
		{
		}

		public NewItemTypeSelectionViewController() : base()
		{
			// Only the parameterless constructor creates this button; it targets this controller
			// with the butNewEntry_Click: selector exported below.
			_newConnectionButton = new NSButton(ObjectHelper.NSZeroRect) {Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butNewEntry};
			_newConnectionButton.Target = this;
			_newConnectionButton.Action = new Selector("butNewEntry_Click:");
			_newConnectionButton.BezelStyle = NSBezelStyle.Rounded;
			_newConnectionButton.Bordered = true;
			_newConnectionButton.Font = NSFont.SystemFontOfSize(13);
			_newConnectionButton.SetButtonType(NSButtonType.MomentaryPushIn);
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new NSControl[] { _newConnectionButton };
			}
		}

	    public string CurrentConnectionName
	    {
	        get
	        {
	            return connectionName;
	        }
	        set
	        {
	            connectionName = value;
	        }
	    }

	    public override void LoadView()
	    {
            RDMBaseView view = new RDMBaseView(new CoreGraphics.CGRect(0, 0, 550, 80));
	        view.PreferredSize = view.Frame.Size;
            var iconSize = 48;
	        // In the 550 by 80 view the 48-point icon sits at x 17 and y (80 - 48) / 2 = 16.
	        imgRDMIcon = new NSImageView(new CoreGraphics.CGRect(17, (view.Bounds.Height - iconSize) / 2, iconSize, iconSize));
	        imgRDMIcon.Image = ApplicationManager.Descriptor.ApplicationLarge.ToNSImage();
	        view.AddSubview(imgRDMIcon);
	        
            // The label starts 5 points right of the icon at x 70, with width 550 - 65 - 5 - 17 =
            // 463.
            lblWindowTitle = new NSTextField(new CoreGraphics.CGRect(imgRDMIcon.Frame.Right + 5, imgRDMIcon.Frame.Y, view.Frame.Width - imgRDMIcon.Frame.Right - 5 - 17, 48));
            lblWindowTitle.Cell = new VerticallyCenteredTextFieldCell();
            // CurrentConnectionName is read only here, so it must be set before the view loads.
            lblWindowTitle.StringValue = string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, CurrentConnectionName);
		    lblWindowTitle.Font = NSFont.BoldSystemFontOfSize(13);
		    lblWindowTitle.Editable = false;
		    lblWindowTitle.Selectable = false;
            lblWindowTitle.DrawsBackground = false;
            lblWindowTitle.Bezeled = false;
            view.AddSubview(lblWindowTitle);

		    if (IsDialog)
		    {
		        this.DialogHost.OKButton.Title = UIResources.butNewSubConnection;
            }
		    
			View = view;
		}

		[Export("butNewEntry_Click:")]
	    void ButNewEntry_Click(NSObject sender)
		{
		    if (IsDialog)
		    {
		        DialogHost.Close();
		    }
		}
		
	}
}
