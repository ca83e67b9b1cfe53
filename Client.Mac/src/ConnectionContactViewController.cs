/*
 * Edits a contact entry. It offers buttons that send mail, call through Skype or open the
 * contact's website, using the model's meta information. On OK, a display name is built from the
 * first name, last name and company, then checked and stored as the entry's name. The first-name
 * field takes focus once the view is placed in a window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Enums;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[ViewForConnectionType(ConnectionType.Contact)]
	[Register ("ConnectionContactViewController")]
	public class ConnectionContactViewController : BaseConnectionViewController
	{
		public ConnectionContactViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionContactViewController(NSCoder coder) : base(coder)
		{
		}


		public ConnectionContactViewController(Connection connection) : base(connection, ClassNameConstants.ConnectionContactView, NSBundle.MainBundle)
		{
		}


		[Outlet] 
		NSBox bHeaderBox { get; set; }

		[Outlet]
		NSTextField txtFirstName { get; set;}

		[Action("butEmail_Click:")]
		void ButEmail_Click(NSObject sender)
		{
			// Does nothing when there is no model, no meta information, or only a blank e-mail
			// address.
			if (ConnectionModel == null || ConnectionModel.MetaInformation == null || string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.Email))
			{
				return;
			}

			// The default subject and body from the options have their variables replaced against
			// this connection before the mail is created.
			BusinessHelper.MailTo(ConnectionModel.MetaInformation.Email, VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, false, false, ConnectionModel.Connection, 0, true, false, false),
				VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, false, false, ConnectionModel.Connection, 0, true, false, false));

			LogManager.LogConnectionInformation(ConnectionModel.Connection, "Email to " + ConnectionModel.MetaInformation.Email, true);
		}

		[Action("butSkype_Click:")]
		void ButSkype_Click(NSObject sender)
		{
			if(ConnectionModel == null || ConnectionModel.MetaInformation == null || string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.Skype))
			{
				return;
			}

			// Skype is called only when the workspace can resolve an application named "Skype";
			// otherwise the click does nothing.
			if (!string.IsNullOrWhiteSpace(NSWorkspace.SharedWorkspace.FullPathForApplication("Skype")))
			{
				BusinessHelper.Skype(ConnectionModel.MetaInformation.Skype);
			}
		}

		[Action("butWebSite_Click:")]
		void ButWebSite_Click(NSObject sender)
		{
			var result = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.MetaInformation.Website);
		}


		private void ReleaseDesignerOutlets()
		{
            if(bHeaderBox != null) {
                bHeaderBox.Dispose();
                bHeaderBox = null;
            }

            if(txtFirstName != null) {
                txtFirstName.Dispose();
                txtFirstName = null;
            }
		}

		public new ConnectionContactView View
		{
			get
			{
				return (ConnectionContactView)base.View;
			}
		}

		/// <summary>
		/// Falls back in order: both names blank gives the company, one name blank gives the other,
		/// and both present gives "First Last". For example, "Ann " and "" give "Ann", while "Ann"
		/// and "Lee" give "Ann Lee". Every part is trimmed.
		/// </summary>
		private string ContactDisplayName
		{
			get
			{
				if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.FirstName.Trim()) && (string.IsNullOrEmpty(ConnectionModel.MetaInformation.LastName.Trim())))
				{
					return ConnectionModel.MetaInformation.Company.Trim();
				}
				else if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.FirstName.Trim()))
				{
					return ConnectionModel.MetaInformation.LastName.Trim();
				}
				else if (string.IsNullOrEmpty(ConnectionModel.MetaInformation.LastName.Trim()))
				{
					return ConnectionModel.MetaInformation.FirstName.Trim();
				}
				else
				{
					return ConnectionModel.MetaInformation.FirstName.Trim() + " " + ConnectionModel.MetaInformation.LastName.Trim();
				}
			}
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

            // Focus is requested only once the view is in a window, because there is no window to
            // take first responder status before that.
            View.DidMoveToWindow += () =>
            {
                var result = txtFirstName.BecomeFirstResponder();
            };
		}


		public override void CalculatePreferredSize()
		{
			// Only the header box sets the preferred size.
			var height = bHeaderBox.Frame.Height;
            var width = bHeaderBox.Frame.Width;

			View.PreferredSize = new CoreGraphics.CGSize(width, height);
		}

        public override bool OnBeforeOKClick()
        {
            // In template mode an empty display name is allowed.
            if (!IsTemplateMode)
            {
                if (string.IsNullOrEmpty(ContactDisplayName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheEntryNameOrCompanyNameIsRequired);
                    return false;
                }
            }

            // The name is overwritten with the derived display name in both modes, including
            // template mode.
            ConnectionModel.Name = ContactDisplayName;

            return base.OnBeforeOKClick();
        }


        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Only the first selected descriptor is used. Its type value is mapped to a contact
            // type, and its sub type is stored alongside.
            var selectedTypeDescriptor = selectedTypeDescriptors.FirstOrDefault();

            ConnectionModel.MetaInformation.ContactType = ContactTypeDescriptor.ToContactConnectionType(selectedTypeDescriptor.TypeValue);
            ConnectionModel.MetaInformation.ConnectionSubType = selectedTypeDescriptor.SubType;
        }
	}
}
