/*
 * Controls the batch-edit panel for description, keywords and expiration. A radio matrix picks the
 * description kind, and each change switches the connection's DescriptionMode and shows only the
 * matching editor. On OK the two other description fields of the override are cleared, so only the
 * chosen kind is kept. The expiration flags and the override switches are exported for nib
 * bindings.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	#region BatchEditGeneralMoreView

	[Register("BatchEditGeneralMoreView")]
	public class BatchEditGeneralMoreView : BaseView
	{
		#region Constructors
		public BatchEditGeneralMoreView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralMoreView(NSCoder coder) : base(coder)
		{
		}
        #endregion

		void ReleaseDesignerOutlets()
		{
		}
    }
    #endregion

    #region BatchEditGeneralMoreViewController

    [Register("BatchEditGeneralMoreViewController")]
	public class BatchEditGeneralMoreViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors

		public BatchEditGeneralMoreViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralMoreViewController(NSCoder coder) : base(coder)
		{
		}

		public BatchEditGeneralMoreViewController() : base("BatchEditGeneralMoreView", NSBundle.MainBundle)
		{
		}

		#endregion

		[Outlet]
		NSScrollView descriptionRTF { get; set; }

		[Outlet]
		NSScrollView descriptionText { get; set; }

		[Outlet]
		NSTextField descriptionURL { get; set; }

		[Outlet]
		NSMatrix rdBtnGroup { get; set; }

		private bool _expires;
		private bool _overrideDescription;
		private bool _overrideExpiration;
		private bool _overrideKeywords;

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

		#region Override methods

	    public override bool OnBeforeOKClick()
	    {
	        // The base check runs first, and when it refuses, nothing is cleared and false is
	        // passed on.
	        if (!base.OnBeforeOKClick())
	            return false;

            // The selected tag is cast straight to DescriptionType, so the cell tags must be 0, 1
            // and 2. For tag 1 (Rtf) the plain text and the URL are emptied. A tag outside these
            // values clears nothing and still returns true.
            switch ((DescriptionType)(int)rdBtnGroup.SelectedTag)
            {
                case DescriptionType.Text:
                    ConnectionOverride.DescriptionRtf = string.Empty;
                    ConnectionOverride.DescriptionUrl = string.Empty;
                    break;
                case DescriptionType.Rtf:
                    ConnectionOverride.ConnectionDescription = string.Empty;
                    ConnectionOverride.DescriptionUrl = string.Empty;
                    break;
                case DescriptionType.Url:
                    ConnectionOverride.ConnectionDescription = string.Empty;
                    ConnectionOverride.DescriptionRtf = string.Empty;
                    break;
            }

            return true;
        }

	    #endregion

	    #region Actions
	    /// <summary>
	    /// Expires and OverrideExpiration have public setters. The description and keywords flags
	    /// can only be set from inside the class.
	    /// </summary>
	    [Export("expires")]
		public bool Expires
		{
			get { return _expires; }
			set
			{
				WillChangeValue("expires");
				this._expires = value;
				DidChangeValue("expires");
			}
		}

		[Export("overrideDescription")]
		public bool OverrideDescription
		{
			get { return this._overrideDescription; }
			private set
			{
				WillChangeValue("overrideDescription");
				this._overrideDescription = value;
				DidChangeValue("overrideDescription");
			}
		}

		[Export("overrideExpiration")]
		public bool OverrideExpiration
		{
			get { return this._overrideExpiration; }
			set
			{
				WillChangeValue("overrideExpiration");
				this._overrideExpiration = value;
				DidChangeValue("overrideExpiration");
			}
		}

		[Export("overrideKeywords")]
		public bool OverrideKeywords
		{
			get { return _overrideKeywords; }
			private set
			{
				WillChangeValue("overrideKeywords");
				this._overrideKeywords = value;
				DidChangeValue("overrideKeywords");
			}
		}

		#endregion

		/// <summary>
		/// The values mirror the tags of the radio cells: 0 for text, 1 for RTF and 2 for URL.
		/// </summary>
		private enum DescriptionType
		{
			Text = 0,
			Rtf = 1,
			Url = 2
		};

		/// <summary>
		/// Runs on each radio click, so the visible editor and the stored mode follow the selection
		/// at once.
		/// </summary>
		[Action("OnRadioChange:")]
		private void OnRadioChange(NSObject sender)
		{
			UpdateDescriptionControls();
		}

		private void UpdateDescriptionControls()
		{
			// Writes the mode on the underlying Connection, not on the override, and hides the
			// other two editors. The Rtf choice stores DescriptionMode.Markdown, so tag 1 shows
			// descriptionRTF and sets Markdown.
			switch ((DescriptionType)(int)rdBtnGroup.SelectedTag)
			{
				case DescriptionType.Text:
					ConnectionOverride.Connection.DescriptionMode = Daldevel.RemoteDesktopManager.Business.DescriptionMode.TextOnly;
					descriptionText.Hidden = false;
					descriptionRTF.Hidden = true;
					descriptionURL.Hidden = true;
					break;
				case DescriptionType.Rtf:
					ConnectionOverride.Connection.DescriptionMode = Daldevel.RemoteDesktopManager.Business.DescriptionMode.Markdown;
					descriptionText.Hidden = true;
					descriptionRTF.Hidden = false;
					descriptionURL.Hidden = true;
					break;
				case DescriptionType.Url:
					ConnectionOverride.Connection.DescriptionMode = Daldevel.RemoteDesktopManager.Business.DescriptionMode.Url;
					descriptionText.Hidden = true;
					descriptionRTF.Hidden = true;
					descriptionURL.Hidden = false;
					break;
			}
		}

		#region Properties

		/// <summary>
		/// Typed view accessor, and the cast throws if the loaded view is not a
		/// BatchEditGeneralMoreView.
		/// </summary>
		public new BatchEditGeneralMoreView View => (BatchEditGeneralMoreView)base.View;
		#endregion
	}
	#endregion
}
