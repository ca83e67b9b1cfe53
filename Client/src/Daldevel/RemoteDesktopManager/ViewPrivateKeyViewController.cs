/*
 * Shows a private key passed in at construction in the ViewPrivateKey nib and exposes it read-only
 * to bindings as privateKey. A copy button puts the key on the general pasteboard. AwakeFromNib
 * sets the header image and title.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewPrivateKeyViewController")]
    public class ViewPrivateKeyViewController : BaseViewController
    {
        public ViewPrivateKeyViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public ViewPrivateKeyViewController(NSCoder coder) : base(coder)
        {
        }

        private readonly string _privateKey;
        [Export("privateKey")]
        public string PrivateKey => _privateKey;

        /// <summary>
        /// The key is fixed here; instances created through the handle or coder constructors leave
        /// it null.
        /// </summary>
        public ViewPrivateKeyViewController(string privateKey) : base("ViewPrivateKey", NSBundle.MainBundle)
        {
            _privateKey = privateKey;
        }

        [Outlet]
        NSButton butCopy { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        [Action("butCopyPrivateKeyClick:")]
        void butCopyPrivateKeyClick(NSObject sender)
        {
            // Clearing the pasteboard and declaring the string type before setting the key
            // replaces any earlier contents, so the pasteboard holds only the key.
            NSPasteboard.GeneralPasteboard.ClearContents();
            NSPasteboard.GeneralPasteboard.DeclareTypes(new string[] { FileHelper.StringPasteboardType }, null);
            NSPasteboard.GeneralPasteboard.SetStringForType(_privateKey, FileHelper.StringPasteboardType);
        }

        new public ViewPrivateKeyView View => (ViewPrivateKeyView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = ImageResources.CredentialPrivateKeyLarge;
            hvHeaderView.Title = UIResources.lblPrivateKey;
        }
    }
}
