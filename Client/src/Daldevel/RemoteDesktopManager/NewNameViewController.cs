/*
 * Prompts for a single name in a dialog, with a header showing an icon and a title above a label
 * and a text value that are bound through exported keys. Every change to TextValue re-evaluates
 * the OK button, which stays disabled while the trimmed text is empty. When OK is clicked, the
 * base class gets the first say. After that, an optional ValidateValue delegate can still reject
 * the entry.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    using AppKit;
    using Client;
    using Foundation;

    [Register("NewNameViewController")]
    public class NewNameViewController : Client.BaseViewController
    {
        #region Fields

        /// <summary>
        /// The default header icon; the constructor replaces it only when a non-null image is
        /// passed.
        /// </summary>
        AppKit.NSImage icon = Managers.ImageResources.ApplicationLarge.ToNSImage();

        string title;

        /// <summary>
        /// The default label is the localized name caption followed by a colon.
        /// </summary>
        string label = Properties.UIResources.lblName + ":";

        string textValue;

        ValidateDelegate validateValue;

        #endregion

        #region Constructors

        public NewNameViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NewNameViewController(NSCoder coder)
            : base(coder)
        {
        }

        public NewNameViewController(string title, string defaultValue = null, AppKit.NSImage image = null)
            : base("NewNameView", NSBundle.MainBundle)
        {
            this.title = title;

            // A null default leaves textValue null, which OnDataChanged treats as empty, so OK
            // starts disabled.
            if (defaultValue != null)
                this.TextValue = defaultValue;

            if (image != null)
                this.icon = image;
        }

        #endregion

        #region Delegates

        public delegate bool ValidateDelegate(string value);  

        #endregion

        #region Properties

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        [Export("label")]
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                WillChangeValue("label");
                label = value;
                DidChangeValue("label");
            }
        }

        [Export("textValue")]
        public string TextValue
        {
            get
            {
                return textValue;
            }

            set
            {
                WillChangeValue("textValue");
                textValue = value;
                DidChangeValue("textValue");

                // Every assignment, including the one in the constructor, re-checks the OK button.
                this.OnDataChanged();
            }
        }

        public ValidateDelegate ValidateValue
        {
            get
            {
                return this.validateValue;
            }
            set
            {
                this.validateValue = value;
            }
        }

        public new NewNameView View
        {
            get
            {
                return (NewNameView)base.View;
            }
        }

        #endregion

        #region Methods

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        public override void AwakeFromNib()
        {
            this.hvHeaderView.NSImage = icon;
            this.hvHeaderView.Title = this.title;
            // Re-checks the OK button now that the view is loaded, since the check made from the
            // constructor does nothing while DialogHost is null.
            this.OnDataChanged();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // When a delegate is set, its verdict on the current text is final. Without one, any
            // text that passed the non-empty check is accepted.
            if (this.ValidateValue != null)
                return this.ValidateValue(this.TextValue);

            return true;
        }

        #endregion
        
        #region Events

        void OnDataChanged()
        {
            if (this.DialogHost != null)
            {
                // Null becomes empty and whitespace is trimmed, so "  " disables OK while " a "
                // enables it.
                this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty((this.textValue ?? string.Empty).Trim());
            }
        } 
        #endregion
    }
}
