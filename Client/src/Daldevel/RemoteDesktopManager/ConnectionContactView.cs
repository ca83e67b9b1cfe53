/*
 * Supplies the editor for contact entries, registered for the Contact connection type. After
 * loading, the controller moves focus to the first-name field whenever its view is placed in a
 * window, and takes its preferred size from the header box. On OK it builds the entry name from
 * first name, last name or company, and refuses an empty name unless it is in template mode. The
 * email, Skype and website buttons act on the contact details in the model's meta information.
 * SaveSelectedType copies the chosen descriptor's contact type and subtype into the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Ui.UIGrid;
using Daldevel.RemoteDesktopManager.Notification;
using Daldevel.RemoteDesktopManager.Utils;
using Client;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager
{
    #region Views

    [Register("ConnectionContactView")]
    public class ConnectionContactView : BaseView
    {
        public ConnectionContactView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionContactView(NSCoder coder) : base(coder)
        {
        }
        
    }

    #endregion

    #region Controllers

    [ViewForConnectionType(ConnectionType.Contact)]
    [Register ("ConnectionContactViewController")]
    public class ConnectionContactViewController : BaseConnectionViewController
    {

        #region Constructors

        // Called when created from unmanaged code
        public ConnectionContactViewController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ConnectionContactViewController(NSCoder coder) : base(coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public ConnectionContactViewController(Connection connection) : base(connection, nameof(ConnectionContactViewController), NSBundle.MainBundle)
		{		
	    }

        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The handler runs on each move into a window, so focus goes back to the first-name
            // field every time the view is shown.
            View.DidMoveToWindow += () => txtFirstName.BecomeFirstResponder();
        }

        #region IConnectionView

        /// <summary>
        /// The preferred size is exactly the header box's frame, so anything laid out outside that
        /// box is not counted.
        /// </summary>
        public override void CalculatePreferredSize()
        {
            var height = bHeaderBox.Frame.Height;
            var width = bHeaderBox.Frame.Width;
            View.PreferredSize = new CGSize(width, height);
        }

        /// <summary>
        /// An empty name is accepted in template mode. For example, with blank first name, last
        /// name and company outside template mode, a message is shown, false is returned and the
        /// model is left unchanged.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!IsTemplateMode)
            {
                if (String.IsNullOrEmpty(GetEntryName()))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheEntryNameOrCompanyNameIsRequired);
                    return false;
                }
            }

            // The name is written before the base check runs, so the base logic sees the derived
            // name.
            ConnectionModel.Name = GetEntryName();


            return base.OnBeforeOKClick();
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
	        // Only the first selected descriptor is used, and any others are ignored.
	        var typeDescriptor = selectedTypeDescriptors.FirstOrDefault();
	        ConnectionModel.MetaInformation.ContactType = ContactTypeDescriptor.ToContactConnectionType(typeDescriptor.TypeValue);
	        ConnectionModel.MetaInformation.ConnectionSubType = typeDescriptor.SubType;
        }
        #endregion

        #region Outlets

        [Outlet]
        private NSBox bHeaderBox { get; set; }

        [Outlet]
        private NSTextField txtFirstName { get; set; }

        /// <summary>
        /// Each outlet is disposed and then set to null, so a second call skips outlets that were
        /// already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (bHeaderBox != null)
            {
                bHeaderBox.Dispose();
                bHeaderBox = null;
            }

            if (txtFirstName != null)
            {
                txtFirstName.Dispose();
                txtFirstName = null;
            }
        }

        [Action("butEmail_Click:")]
        void butEmail_Click(NSObject sender)
        {
            // The handler returns silently if the model, its meta information or a non-blank
            // address is missing.
            if (ConnectionModel == null || ConnectionModel.MetaInformation == null || string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.Email))
                return;

            // The subject and body come from the options, with variables replaced using this
            // connection.
            BusinessHelper.MailTo(ConnectionModel.MetaInformation.Email,
                VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, false, false, ConnectionModel.Connection),
                VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, false, false, ConnectionModel.Connection));

            LogManager.LogConnectionInformation(ConnectionModel.Connection, EntryCommon.StartIsWaiting + "\t" + ConnectionModel.MetaInformation.Email);
        }

        [Action("butSkype_Click:")]
        void butSkype_Click(NSObject sender)
        {
            if (ConnectionModel == null || ConnectionModel.MetaInformation == null || string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.Skype))
                return;

            // Skype is started only if the workspace reports an application path for "Skype".
            // Otherwise the click does nothing and shows no message.
            if (!String.IsNullOrWhiteSpace(NSWorkspace.SharedWorkspace.FullPathForApplication("Skype")))
            {
                BusinessHelper.Skype(ConnectionModel.MetaInformation.Skype);
            }
        }



        [Action("butWebSite_Click:")]
        void butWebSite_Click(NSObject sender)
        {
            // The website value is passed to the browser service as it is.
            ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.MetaInformation.Website);
        }

        /// <summary>
        /// Each field is trimmed before it is tested. For example, " Ann " and "" give "Ann", ""
        /// and "Lee" give "Lee", "Ann" and "Lee" give "Ann Lee", and two blanks fall back to the
        /// trimmed company, which can be empty.
        /// </summary>
        private string GetEntryName()
        {
            if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.FirstName.Trim()))
            {
                if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.LastName.Trim()))
                {
                    return ConnectionModel.MetaInformation.Company.Trim();
                }
            }

            if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.FirstName.Trim()))
                return ConnectionModel.MetaInformation.LastName.Trim();

            if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.LastName.Trim()))
                return ConnectionModel.MetaInformation.FirstName.Trim();

            return ConnectionModel.MetaInformation.FirstName.Trim() + ' ' + ConnectionModel.MetaInformation.LastName.Trim();

        }


        /// <summary>
        /// This hides the base View property with one typed to ConnectionContactView.
        /// </summary>
        public ConnectionContactView View
		{
			get { return (ConnectionContactView)base.View; }
		}


        #endregion
    }
    #endregion
}
