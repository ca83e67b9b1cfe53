/*
 * Builds, in code, the lock screen shown while the application is locked, and turns a successful
 * password check into unlock events. LoadView creates a centered 800x400 container holding the app
 * icon, a prompt, an "unlocking" label, a secure password field bound to Password, and a
 * borderless button that Return triggers. Each time the view moves to a superview, the password is
 * cleared and the prompt is laid out again. When the view reaches a window, either the password
 * field or the button is shown, depending on LockService.CanLockWithApplicationPassword. Both
 * controls send unlock:, which either runs the will-unlock, UI-unlock and delayed did-unlock
 * sequence or shakes the window.
 */
using System;
using System.Drawing;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using CoreImage;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Tasks;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using PasswordManagerAccess;
using RemoteDesktopManager.Business;
using RemoteDesktopManager.DotNet.Business;
using WaykNetwork.Business;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public class ApplicationLoginViewController : BasePasswordViewController
    {
		public ApplicationLoginViewController(IntPtr handle) : base(handle)
        {
           
        }

        public ApplicationLoginViewController(NSCoder coder) : base(coder)
		{
			
		}		
        #region Public

		public event EventHandler OnApplicationDidUnlock;

		public event EventHandler OnApplicationWillUnlock;

        /// <summary>
        /// Exported as "password" so the secure field's value binding can read and write it. The
        /// setter posts KVO change notifications only when the value actually changes, which keeps
        /// the bound field in step.
        /// </summary>
        [Export("password")]
        public NSString Password
        {
            get
            {
                return _password;
            }
			set
			{
                if (_password != value)
                {
                    WillChangeValue("password");
                    _password = value;
                    DidChangeValue("password");
                }
			}
        }

		public ApplicationLoginViewController() : base()
		{ }

		public override void LoadView()
		{
			// The root starts with zero size and grows with its superview through the width and
			// height autoresizing flags.
			var view = new RDMBaseView(new CGRect(0, 0, 0, 0));
			view.PreventDrawingWithSubViews = false;
			view.BackgroundColour = NSColor.UnderPageBackgroundColor;
			view.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			

			// With a zero-size root, the container's origin starts at (-400, -200). Flexible
			// margins on all four sides share later size changes equally between opposite margins,
			// so the container stays centered.
			var containerView = new NSView(new CGRect((view.Bounds.Width - ViewWidth) / 2, (view.Bounds.Height - ViewHeight) / 2, ViewWidth, ViewHeight));
			containerView.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MaxXMargin;
			view.AddSubview(containerView);

			var applicationIconSize = NSApplication.SharedApplication.ApplicationIconImage.Size;
			var imageWidth = applicationIconSize.Width;
			var imageHeight = applicationIconSize.Height;
			// Pins the icon to the top of the container, centered horizontally. For a 128-point
			// icon the frame is (336, 272, 128, 128).
			_iconImageView = new NSImageView(new CGRect((ViewWidth - imageWidth) / 2, ViewHeight - imageHeight, imageWidth, imageHeight));
			_iconImageView.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MaxXMargin;
			_iconImageView.Image = NSApplication.SharedApplication.ApplicationIconImage;
			containerView.AddSubview(_iconImageView);

			// These attributes are shared by the prompt, the unlocking label and the button title.
			// The value array and key array are paired by index, so their orders must match.
			var paragraphStyle = (NSMutableParagraphStyle)NSParagraphStyle.Default.MutableCopy();
			paragraphStyle.Alignment = NSTextAlignment.Center;
			var attributedStringAttributes = NSDictionary.FromObjectsAndKeys(            
			    new NSObject[]
			    {
			        FontHelper.GetFont("SanFranciscoText-Medium", 13),
			        NSColor.ControlText,
			        paragraphStyle,
			        new NSNumber(0.95F)
			    },
			    new NSObject[]
			    {
			       AppkitConstants.NSFontAttributeName,
					AppkitConstants.NSForegroundColorAttributeName,
					AppkitConstants.NSParagraphStyleAttributeName,
					AppkitConstants.NSKernAttributeName
			    }
			);

			// The prompt's text and frame are filled in on every move to a superview, because the
			// message depends on the lock mode.
			_textField = new NSTextField();
			_textField.Font = FontHelper.GetFont("SanFranciscoText", 13);
			_textField.Editable = false;
			_textField.Selectable = false;
			_textField.DrawsBackground = false;
			_textField.Bezeled = false;
			_textField.Alignment = NSTextAlignment.Center;
			containerView.AddSubview(_textField);

			// This label is visible only while an unlock is in progress. Its text is fixed here,
			// and its frame is computed later.
			_unlockingTextField = new NSTextField();
			_unlockingTextField.Font = FontHelper.GetFont("SanFranciscoText", 13);
			_unlockingTextField.Editable = false;
			_unlockingTextField.Selectable = false;
			_unlockingTextField.DrawsBackground = false;
			_unlockingTextField.Bezeled = false;
			_unlockingTextField.Alignment = NSTextAlignment.Center;
			_unlockingTextField.AttributedStringValue = new NSAttributedString(UIResources.lblUnlocking, attributedStringAttributes);
			containerView.AddSubview(_unlockingTextField);

			// Return in this field sends unlock: to the controller. Because "value" is bound to
			// "password", Unlock reads the typed text from Password rather than from the field.
			_securedTextField = new NSSecureTextField();
			_securedTextField.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MaxXMargin;
			_securedTextField.Target = this;
			_securedTextField.Action = new ObjCRuntime.Selector("unlock:");
			_securedTextField.Bind(
			    new NSString("value"),
			    this,
			    "password",
			    ObjectHelper.NSDictionaryEmpty
			);
			containerView.AddSubview(_securedTextField);

			// The button is used when no application password is needed. Its Return key equivalent
			// fires unlock: without focus, and HighlightsBy 0 suppresses the pressed look.
			_pressAnyKeyToContinueButton = new NSButton();
			_pressAnyKeyToContinueButton.BezelStyle = NSBezelStyle.RegularSquare;
			_pressAnyKeyToContinueButton.SetButtonType(NSButtonType.MomentaryPushIn);
			_pressAnyKeyToContinueButton.Bordered = false;
			_pressAnyKeyToContinueButton.Cell.HighlightsBy = 0;
			_pressAnyKeyToContinueButton.AttributedTitle = new NSAttributedString(UIResources.lblPressEnterKeyToUnlock, attributedStringAttributes);
			_pressAnyKeyToContinueButton.SizeToFit();
			// Centers the button horizontally, 30 points below the icon's bottom edge.
			_pressAnyKeyToContinueButton.SetFrameOrigin(new CGPoint((ViewWidth - _pressAnyKeyToContinueButton.Frame.Width) / 2, _iconImageView.Frame.Y - 30 - _pressAnyKeyToContinueButton.Frame.Height));
			_pressAnyKeyToContinueButton.KeyEquivalent = ((char)(int) Constants.MacKeyReturnT).ToString();
			_pressAnyKeyToContinueButton.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MaxXMargin;
			_pressAnyKeyToContinueButton.Target = this;
			_pressAnyKeyToContinueButton.Action = new ObjCRuntime.Selector("unlock:");
			containerView.AddSubview(_pressAnyKeyToContinueButton);

			// Clears any earlier password before the screen is shown again. It picks the
			// Windows-password or application-password prompt, sizes the labels to their text and
			// places them 30 points under the icon. The secure field goes 20 points below the
			// prompt.
			view.OnWillMoveToSuperview += (sender, e) =>
			{
				Password = StringHelper.NSStringEmpty;
                var messageText = LockService.CanLockWithWindowsPassword ? MsgResources.EnterCurrentUserPasswordToUnlock.ToString() : MsgResources.EnterYourApplicationPasswordToUnlock.ToString();
				_textField.AttributedStringValue = (new NSAttributedString(messageText, attributedStringAttributes));
				_textField.SizeToFit();
				_textField.SetFrameOrigin(new CGPoint((ViewWidth - _textField.Frame.Width) / 2, _iconImageView.Frame.Y - 30 - _textField.Frame.Height));
				_unlockingTextField.SizeToFit();
				_unlockingTextField.SetFrameOrigin(new CGPoint((ViewWidth - _unlockingTextField.Frame.Width) / 2, _iconImageView.Frame.Y - 30 - _unlockingTextField.Frame.Height));
				_securedTextField.Frame = new CGRect((ViewWidth - SecureTextFieldWidth) / 2, _textField.Frame.Y - 20 - SecureTextFieldHeight, SecureTextFieldWidth, SecureTextFieldHeight);
			};

			view.OnDidMoveToWindow += (sender, e) =>
			{
				// Window is null when the view is removed from a window, so nothing is changed in
				// that case.
				var window = view.Window;

				if (window == null)
					return;

				_unlockingTextField.Hidden = true;

				if (LockService.CanLockWithApplicationPassword)
				{
					_textField.Hidden = false;
					_securedTextField.Hidden = false;
					_securedTextField.Enabled = true;
					_pressAnyKeyToContinueButton.Hidden = true;
					_pressAnyKeyToContinueButton.Enabled = false;
					// Gives the secure field keyboard focus so the user can type at once. The
					// success flag is discarded.
					var _ = window.MakeFirstResponder(_securedTextField);
				}
				else
				{
					_textField.Hidden = true;
					_securedTextField.Hidden = true;
					_securedTextField.Enabled = false;
					_pressAnyKeyToContinueButton.Hidden = false;
					_pressAnyKeyToContinueButton.Enabled = true;
					var _ = _securedTextField.ResignFirstResponder();
				}

			};

			// Switches the screen to the "unlocking" state before the UI is unlocked. The main run
			// loop is turned once for about 1 ms right after the field gives up first responder.
			OnApplicationWillUnlock += (sender, e) => {
				_securedTextField.ResignFirstResponder();
				NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.001));
				_unlockingTextField.Hidden = false;
				_textField.Hidden = true;
				_securedTextField.Hidden = true;
				_securedTextField.Enabled = false;
				_pressAnyKeyToContinueButton.Hidden = true;
				_pressAnyKeyToContinueButton.Enabled = false;

			};

			View = view;
		}

        /// <summary>
        /// Exported so that Unlock can invoke it by selector name after a 0.2-second delay. Copying
        /// the delegate first avoids invoking it if it was cleared between the check and the call.
        /// </summary>
        [Export("raiseOnApplicationDidUnlock")]
        void RaiseOnApplicationDidUnlock()
		{
			EventHandler value = OnApplicationDidUnlock;
			if (value != null)
				value(this, EventArgs.Empty);
        }

		[Export("RaiseOnApplicationWillUnlock")]
		void RaiseOnApplicationWillUnlock()
		{
			EventHandler value = OnApplicationWillUnlock;
			if (value != null)
				value(this, EventArgs.Empty);
		}

		/// <summary>
		/// Shake settings are the total duration in seconds, the number of left-right swings, and
		/// the swing size as a fraction of window width.
		/// </summary>
		private static float ShakeInterval = 0.5f;

		private static int ShakeCycles = 3;

		private static float ShakeMovement = 0.01f;

		/// <summary>
		/// Builds a keyframe path that moves the window origin left and right, ShakeCycles times,
		/// by ShakeMovement of its width. For example, a 600-point window swings ±6 points three
		/// times within 0.5 s. Setting the origin to its current value through the animator runs
		/// the installed "frameOrigin" animation while leaving the window in place.
		/// </summary>
		void ShakeWindow()
		{
			var rect = View.Window.Frame; var animation = new CAKeyFrameAnimation(); var path = new CGPath(); path.MoveToPoint(new CGPoint(rect.GetMinX(), rect.GetMinY()));
			for (int i = 0; i < ShakeCycles; i++) { path.AddLineToPoint(new CGPoint(rect.GetMinX() - rect.Size.Width * ShakeMovement, rect.GetMinY())); path.AddLineToPoint(new CGPoint(rect.GetMinX() + rect.Size.Width * ShakeMovement, rect.GetMinY())); }
			path.CloseSubpath();
			animation.Path = path;
			animation.Duration = ShakeInterval;

			View.Window.Animations = NSDictionary.FromObjectAndKey(animation, (NSString)"frameOrigin");
			((NSWindow)View.Window.Animator).SetFrameOrigin(View.Window.Frame.Location);
		}

        #endregion

        #region Event Handlers

        /// <summary>
        /// Both the secure field and the button target this method. In button mode, Password still
        /// holds the empty value set when the view last moved to a superview.
        /// </summary>
        [Export("unlock:")]
        void Unlock(NSObject obj)
        {
            try
            {
				// On success the order is: show the unlocking state, unlock the UI, then raise
				// OnApplicationDidUnlock 0.2 s later on the run loop.
				if (LockService.EnsureApplicationUnlocked(Password))
                {
					RaiseOnApplicationWillUnlock();
					UIService.UnlockUI();
					PerformSelector(new ObjCRuntime.Selector("raiseOnApplicationDidUnlock"), null, 0.2);
				}
                else
					ShakeWindow();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the screen stays in whatever state
                // it had reached.
                LogManager.HandleException(ex);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Fixed container size, which centers the icon, labels and field inside it.
        /// </summary>
        private const int ViewWidth = 800;
        private const int ViewHeight = 400;
        private const int SecureTextFieldWidth = 200;
        private const int SecureTextFieldHeight = 22;

        private NSTextField _textField;
        private NSTextField _unlockingTextField;
        private NSImageView _iconImageView;
        private NSSecureTextField _securedTextField;
        private NSButton _pressAnyKeyToContinueButton;
        /// <summary>
        /// Starts as the empty NSString, matching the value restored on each move to a superview.
        /// </summary>
        private NSString _password = StringHelper.NSStringEmpty;

        #endregion
	}
}
