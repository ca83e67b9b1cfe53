/*
 * Shows a comment prompt dialog whose header displays a title and an optional image. The dialog's
 * OK button is bound to the observable comment property, so it is enabled only while the comment
 * is neither null nor empty.
 */
using System;
using AppKit;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    [Register("PromptCommentViewController")]
    public class PromptCommentViewController : BaseViewController
    {
        private readonly NSImage _image;
        private string _comment;
        /// <summary>
        /// Defaults to UIResources.gbComment; the title and image constructor overwrites it, even
        /// with null.
        /// </summary>
        private readonly string _title = UIResources.gbComment;

        public PromptCommentViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PromptCommentViewController(NSCoder coder) : base(coder)
        {
        }

        public PromptCommentViewController(string title, NSImage image) : base("PromptCommentView", NSBundle.MainBundle)
        {
            _title = title;
            _image = image;
        }

        [Export("comment")]
        public string Comment
        {
            get => _comment;
            // The setter is private but still sends change notifications, so the OK button binding
            // re-evaluates on each change.
            private set
            {
                WillChangeValue("comment");
                _comment = value;
                DidChangeValue("comment");
            }
        }

        public new PromptCommentView View => (PromptCommentView)base.View;

        [Outlet]
        private HeaderView headerView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without an image, the header keeps whatever image the nib gave it.
            if (_image != null)
            {
                headerView.NSImage = _image;
            }

            headerView.Title = _title;

            if (DialogHost != null)
            {
                // IsNotNullNorEmptyTransformer turns the comment into the enabled state, so null
                // or "" disables OK.
                DialogHost.OKButton.Bind("enabled", this, "comment", new NSObjectExtensions.BindingOptions
                {
                    ValueTransformer = new IsNotNullNorEmptyTransformer()
                });
            }
        }

        private void UnhandleUIElements()
        {
            // The outlet is disposed and nulled, so repeat calls do nothing.
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
