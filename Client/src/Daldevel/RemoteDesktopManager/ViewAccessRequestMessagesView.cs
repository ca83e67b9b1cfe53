/*
 * Shows the request message and the authorization message of an access request in a nib-based
 * dialog. The constructor stores both strings through exported properties, which the nib's
 * bindings read by key. The setters raise will/did change notifications, so bound controls pick up
 * any later assignment. Once the nib is awake, the header title is set and Cancel is hidden, which
 * leaves OK to dismiss the dialog.
 */
using AppKit;
using CoreGraphics;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(ViewAccessRequestMessagesView))]
    public class ViewAccessRequestMessagesView : BaseView
    {
        public ViewAccessRequestMessagesView (NativeHandle handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ViewAccessRequestMessagesView (NSCoder coder) : base (coder)
        {
        }
                
    }
    
    [Register(nameof(ViewAccessRequestMessagesViewController))]
    public partial class ViewAccessRequestMessagesViewController : BaseViewController
    {
        private string authorizationMessage;
        private string requestMessage;

        public ViewAccessRequestMessagesViewController (NativeHandle handle) : base (handle)
        {
        }
		
        [Export("initWithCoder:")]
        public ViewAccessRequestMessagesViewController (NSCoder coder) : base (coder)
        {
        }
        
        /// <summary>
        /// The nib name comes from nameof(ViewAccessRequestMessagesView), so renaming the view
        /// class also changes which nib is loaded.
        /// </summary>
        public ViewAccessRequestMessagesViewController(ConnectionEngine engine, string requestMessage, string authorizationMessage) : base(engine, nameof(ViewAccessRequestMessagesView), NSBundle.MainBundle)
        {
            // The setters are used rather than the fields so that the change notifications fire.
            RequestMessage = requestMessage;
            AuthorizationMessage = authorizationMessage;
        }

        public new ViewAccessRequestMessagesView View => (ViewAccessRequestMessagesView)base.View;

        /// <summary>
        /// Private but exported, so only bindings reach it by the key "authorizationMessage". That
        /// key matches the name used in the change notifications.
        /// </summary>
        [Export("authorizationMessage")]
        private string AuthorizationMessage
        {
            get
            {
                return authorizationMessage;
            }
            set
            {
                WillChangeValue(nameof(authorizationMessage));
                authorizationMessage = value;
                DidChangeValue(nameof(authorizationMessage));
            }
        }
        
        /// <summary>
        /// Exported under "requestMessage", the same key its change notifications use.
        /// </summary>
        [Export("requestMessage")]
        private string RequestMessage
        {
            get
            {
                return requestMessage;
            }
            set
            {
                WillChangeValue(nameof(requestMessage));
                requestMessage = value;
                DidChangeValue(nameof(requestMessage));
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // hvHeader is an outlet filled in when the nib loads, so it is only usable from
            // AwakeFromNib onward.
            hvHeader.Title = UIResources.lblRequestMessage;
            DialogHost.CancelButton.Hidden = true;
        }
    }
}
