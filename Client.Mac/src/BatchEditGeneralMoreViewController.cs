/*
 * Batch-edit page for the description, keywords and expiration. A radio matrix, whose cell tags
 * equal the DescriptionType values, chooses which of three description editors (text, RTF or URL)
 * is visible. AwakeFromNib picks the first mode from which description fields already hold text
 * and prefills the expiration date. DescriptionModeChanged runs on every radio change to set the
 * connection's description mode and switch editors. OnBeforeOKClick then empties the two
 * description fields that do not belong to the chosen mode, so only one kind of description is
 * kept.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralMoreViewController")]
    public class BatchEditGeneralMoreViewController : BaseBatchEditGeneralViewController
    {
        /// <summary>
        /// Expires and OverrideExpiration have public setters, unlike the other flags of this page,
        /// so code outside the class can set them.
        /// </summary>
        private bool insExpires;
        private bool insOverrideDescription;
        private bool insOverrideExpiration;
        private bool insOverrideKeywords;

        [Export("expires")]
        public bool Expires
        {
            get
            {
                return insExpires;
            }
            set
            {
                WillChangeValue("expires");
                insExpires = value;
                DidChangeValue("expires");
            }
        }

        [Export("overrideDescription")]
        public bool OverrideDescription
        {
            get
            {
                return insOverrideDescription;
            }
            private set
            {
                WillChangeValue("overrideDescription");
                insOverrideDescription = value;
                DidChangeValue("overrideDescription");
            }
        }

        [Export("overrideExpiration")]
        public bool OverrideExpiration
        {
            get
            {
                return insOverrideExpiration;
            }
            set
            {
                WillChangeValue("overrideExpiration");
                insOverrideExpiration = value;
                DidChangeValue("overrideExpiration");
            }
        }

        [Export("overrideKeywords")]
        public bool OverrideKeywords
        {
            get
            {
                return insOverrideKeywords;
            }
            private set
            {
                WillChangeValue("overrideKeywords");
                insOverrideKeywords = value;
                DidChangeValue("overrideKeywords");
            }
        }

        /// <summary>
        /// The values 0, 1 and 2 are cast directly to and from the matrix cell tags, so reordering
        /// them would no longer match the tags set in the nib.
        /// </summary>
        private enum DescriptionType
        {
            Text,
            Rtf,
            Url
        }

        public BatchEditGeneralMoreViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditGeneralMoreViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchEditGeneralMoreViewController() : base("BatchEditGeneralMoreViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Each radio click immediately updates the connection's description mode and which editor
        /// is shown.
        /// </summary>
        [Action("OnRadioChange:")]
        private void OnRadioChange(NSObject sender)
        {
            DescriptionModeChanged();
        }

        [Outlet]
        private NSScrollView descriptionRTF
        {
            get;
            set;
        }
        [Outlet]
        private NSScrollView descriptionText
        {
            get;
            set;
        }
        [Outlet]
        private NSTextField descriptionURL
        {
            get;
            set;
        }
        [Outlet]
        private NSMatrix rdBtnGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Disposes and clears each connected outlet so the native views are released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (rdBtnGroup != null)
            {
                rdBtnGroup.Dispose();
                rdBtnGroup = null;
            }

            if (descriptionText != null)
            {
                descriptionText.Dispose();
                descriptionText = null;
            }

            if (descriptionRTF != null)
            {
                descriptionRTF.Dispose();
                descriptionRTF = null;
            }

            if (descriptionURL != null)
            {
                descriptionURL.Dispose();
                descriptionURL = null;
            }
        }

        public new BatchEditGeneralMoreView View
        {
            get
            {
                return (BatchEditGeneralMoreView) base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // URL takes priority over RTF, and RTF over plain text: with both a URL and RTF
            // present, the URL mode is selected.
            if (ConnectionOverride.DescriptionUrl.Length > 0)
            {
                rdBtnGroup.SelectCellWithTag((nint)(int)DescriptionType.Url);
            }
            else if (ConnectionOverride.DescriptionRtf.Length > 0)
            {
                rdBtnGroup.SelectCellWithTag((nint)(int)DescriptionType.Rtf);
            }
            else
            {
                rdBtnGroup.SelectCellWithTag((nint)(int)DescriptionType.Text);
            }

            // Called directly so that the editors shown and the connection's mode match the
            // initial selection before the user clicks anything.
            DescriptionModeChanged();

            // With no expiration, a date one year from now is prefilled while Expires stays false.
            // An existing date turns Expires on through the property, which notifies bound
            // controls.
            if (ConnectionOverride.MetaInformation.Expiration == null)
            {
                ConnectionOverride.MetaInformation.Expiration = DateTime.Now.AddYears(1).ToNSDate();
            }
            else
            {
                Expires = true;
            }
        }
        
        /// <summary>
        /// If the base check fails, nothing is cleared and OK is refused.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // For example, with RTF selected, ConnectionDescription and DescriptionUrl are emptied
            // and DescriptionRtf is kept. A tag outside the three values clears nothing, and OK
            // still succeeds.
            switch ((DescriptionType)(int)rdBtnGroup.SelectedTag)
            {
                case DescriptionType.Text:
                    {
                        ConnectionOverride.DescriptionRtf = string.Empty;
                        ConnectionOverride.DescriptionUrl = string.Empty;
                    }
                    break;
                case DescriptionType.Rtf:
                    {
                        ConnectionOverride.ConnectionDescription = string.Empty;
                        ConnectionOverride.DescriptionUrl = string.Empty;
                    }
                    break;
                case DescriptionType.Url:
                    {
                        ConnectionOverride.ConnectionDescription = string.Empty;
                        ConnectionOverride.DescriptionRtf = string.Empty;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sets the description mode on the underlying connection and leaves exactly one of the
        /// three editors visible. An unknown tag changes neither the mode nor the visibility.
        /// </summary>
        private void DescriptionModeChanged()
        {
            switch ((DescriptionType)(int)rdBtnGroup.SelectedTag)
            {
                case DescriptionType.Text:
                    {
                        ConnectionOverride.Connection.DescriptionMode = DescriptionMode.Text;
                        descriptionText.Hidden = false;
                        descriptionRTF.Hidden = true;
                        descriptionURL.Hidden = true;
                    }
                    break;
                case DescriptionType.Rtf:
                    {
                        ConnectionOverride.Connection.DescriptionMode = DescriptionMode.RTF;
                        descriptionText.Hidden = true;
                        descriptionRTF.Hidden = false;
                        descriptionURL.Hidden = true;
                    }
                    break;
                case DescriptionType.Url:
                    {
                        ConnectionOverride.Connection.DescriptionMode = DescriptionMode.Url;
                        descriptionText.Hidden = true;
                        descriptionRTF.Hidden = true;
                        descriptionURL.Hidden = false;
                    }
                    break;
            }
        }
    }
}
