/*
 * Provides the SMTP tab of the email entry settings. The controller loads its nib and binds the
 * password and port controls to the SMTP fields of ConnectionModel.DataEntry. Unlike the IMAP and
 * POP3 tabs, the password view is also tied to the entry's EmailSMTPRequiresAuthentication flag,
 * which shows or hides it as the flag changes. LoadView must call the base loader first, since
 * every binding below uses outlets that the nib connects. The view class holds no logic of its own
 * beyond its constructors.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Entities;

using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.AddOn.PasswordManagement;

namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
    #region TabView

    /// <summary>
    /// The registered name links this managed view to the nib that declares it.
    /// </summary>
    [Register("SMTPTabView")]
    public class SMTPTabView : BaseView
    {
        #region Constructors

        /// <summary>
        /// Runtime constructor, used when an existing native view is wrapped.
        /// </summary>
        public SMTPTabView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Nib unarchiving constructor.
        /// </summary>
        [Export("initWithCoder:")]
        public SMTPTabView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region OnDispose

        private void OnDispose()
        {
        }

        #endregion
    }

    #endregion

    #region TabViewController

    /// <summary>
    /// Registered so the SMTP settings nib can name this controller as its owner.
    /// </summary>
    [Register("SMTPTabViewController")]
	public class SMTPTabViewController : BaseSettingsViewController
	{
        #region Properties

        #region Outlets

        [Outlet]
        private PortSelectorView psPort { get; set; } = null;

        [Outlet]
        private RDMPasswordView pvPassword { get; set; } = null;

        #endregion

        #endregion

        #region Constructors

        public SMTPTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SMTPTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Passes the SMTP nib path and the main bundle to the base, which loads the view from
		/// them.
		/// </summary>
		public SMTPTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "/Controls/EmailDataEntrySettings/SMTPSettingsTabView", NSBundle.MainBundle)
		{
		}

        #endregion

        #region Methods


        #region OnDispose

        private void OnDispose()
        {
            // Disposes each outlet at most once, because it is set to null right after disposal.
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        #endregion

        public new SMTPTabView View
        {
            // A typed View that throws InvalidCastException if the nib's root view is not an
            // SMTPTabView.
            get { return (SMTPTabView)base.View; }
        }
		
		public override void LoadView()
		{
			// psPort and pvPassword are null until the base loads the nib, so this call must stay
			// first.
			base.LoadView();
            
			pvPassword.ShowOptionButton = false;
			
			pvPassword.ShowToggleButton = true;


            // Pushes each edit of the password text into EmailSMTPPassword; Cocoa reads the option
            // value 1 as true.
            pvPassword.TextField.Bind(nameof(Password).ToNSString(), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailSMTPPassword), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The text field's value binding also observes this controller's ConnectionModel key
            // path.
            pvPassword.TextField.Bind(NSObjectExtensions.NSValueBindingKey, this, nameof(ConnectionModel), null);

            // Binds the password view's value to the entry's EmailSMTPRequiresAuthentication flag,
            // before the Hidden binding on the same flag.
            pvPassword.Bind(NSObjectExtensions.NSValueBindingKey, ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailSMTPRequiresAuthentication), null);
            // Hides the password field while EmailSMTPRequiresAuthentication is false, because the value
            // passes through the negate-Boolean transformer.
            pvPassword.Bind("Hidden".ToNSString(), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailSMTPRequiresAuthentication), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Binds the password view's value binding again, this time to the ConnectionModel key
            // path of the ConnectionModel object.
            pvPassword.Bind(NSObjectExtensions.NSValueBindingKey, ConnectionModel, nameof(ConnectionModel), null);

            // Binds the port selector to the entry's SMTP port, updating the model
            // Port continuously.
            psPort.Bind(new NSString("port"), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailSMTPPort), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
		}

		#endregion
	}

	#endregion

}
