/*
 * Builds a lock screen in code: a box centred in a resizable view holds the application icon,
 * status labels, a secure password field and a borderless button that Return activates. The field
 * is bound two-way to the KVO-compliant Password property, and both the field and the button send
 * unlock: to this controller. Before each move to a superview the password is cleared and the
 * labels are laid out. Once the view is in a window, either the field or the button is shown,
 * depending on LockService. A correct password raises the will-unlock event, unlocks the UI and
 * closes the window. A wrong one shakes the window.
 */
using System;
using System.Drawing;

using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public class ApplicationLoginViewController : BasePasswordViewController
    {
        public ApplicationLoginViewController(IntPtr handle) : base(handle)
        {
        }

        public ApplicationLoginViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ApplicationLoginViewController()
            : base()
        {
        }

        public event EventHandler OnApplicationDidUnlock;
        public event EventHandler OnApplicationWillUnlock;
        
        private NSString _password = StringHelper.NSStringEmpty;


        [Export("password")]
        public NSString Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Notifies observers and the field's binding only when the value differs, so
                // setting the same value again sends no change notification.
                if (_password != value)
                {
                    WillChangeValue("password");
                    _password = value;
                    DidChangeValue("password");
                }
            }
        }

        public override void LoadView()
        {
            RDMBaseView mainView = new RDMBaseView(ObjectHelper.NSZeroRect);
            mainView.PreventDrawingWithSubViews = false;
            mainView.BackgroundColour = NSColor.UnderPageBackgroundColor;
            mainView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            var boxWidth = 800;
            var boxHeight = 400;
            // The box is centred in mainView's current bounds, and all margins flex so it stays
            // centred as mainView resizes; if mainView starts at zero size, the origin is (-400,
            // -200).
            var box = new NSView(new CGRect((mainView.Bounds.Width - boxWidth) / 2, (mainView.Bounds.Height - boxHeight) / 2, boxWidth, boxHeight));
            box.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
            mainView.AddSubview(box);

            var iconWidth = NSApplication.SharedApplication.ApplicationIconImage.Size.Width;
            var iconHeight = NSApplication.SharedApplication.ApplicationIconImage.Size.Height;


            // Centres the icon horizontally at the top of the box; a 128-point icon gives x = (800
            // - 128) / 2 = 336 and y = 400 - 128 = 272.
            var lockImage = new NSImageView(new CGRect((boxWidth - iconWidth) / 2, boxHeight - iconHeight, iconWidth, iconHeight));
            lockImage.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
            lockImage.Image = NSApplication.SharedApplication.ApplicationIconImage;
            box.AddSubview(lockImage);


            // Works on a mutable copy so that the shared default paragraph style is not changed.
            var paragraphStyle = (NSMutableParagraphStyle)NSParagraphStyle.DefaultParagraphStyle.MutableCopy();
            paragraphStyle.Alignment = NSTextAlignment.Center;

            // Paired by index with the keys below: font, text colour, centred paragraph style and
            // a kerning of 0.95.
            var objects = new NSObject[] {
                FontHelper.GetFont(@"HelveticaNeue-Medium", 13f),
                NSColor.ControlText,
                paragraphStyle,
                new NSNumber(.95f)
            };
            var keys = new NSObject[] {
                AppkitConstants.NSFontAttributeName, 
                AppkitConstants.NSForegroundColorAttributeName,
                AppkitConstants.NSParagraphStyleAttributeName,
                AppkitConstants.NSKernAttributeName
            };



            var styleDictionary = NSDictionary.FromObjectsAndKeys(objects, keys);

            NSTextField lblEnterPassword = new NSTextField();

            lblEnterPassword.Font = FontHelper.GetFont(@"HelveticaNeue-Light", 13f);
            lblEnterPassword.Editable = false;
            lblEnterPassword.Selectable = false;
            lblEnterPassword.DrawsBackground = false;
            lblEnterPassword.Bezeled = false;
            lblEnterPassword.Alignment = NSTextAlignment.Center;

            box.AddSubview(lblEnterPassword);

            NSTextField lblUnlock = new NSTextField();
            lblUnlock.Font = FontHelper.GetFont(@"HelveticaNeue-Light", 13f);
            lblUnlock.Editable = false;
            lblUnlock.Selectable = false;
            lblUnlock.DrawsBackground = false;
            lblUnlock.Bezeled = false;
            lblUnlock.Alignment = NSTextAlignment.Center;
            // Shows the unlocking text; it stays hidden until the will-unlock handler reveals it.
            lblUnlock.AttributedStringValue = new NSAttributedString(UIResources.lblUnlocking, styleDictionary);
            box.AddSubview(lblUnlock);


            var textBox = new NSSecureTextField();
            textBox.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;

            textBox.Target = this;
            textBox.Action = new ObjCRuntime.Selector("unlock:");
            textBox.Bind(new NSString("value"), this, "password", ObjectHelper.NSDictionaryEmpty);
            box.AddSubview(textBox);

            NSButton lblPressEnterToUnlock = new NSButton();
            lblPressEnterToUnlock.BezelStyle = NSBezelStyle.RegularSquare;
            lblPressEnterToUnlock.SetButtonType(NSButtonType.MomentaryPushIn);
            lblPressEnterToUnlock.Bordered = false;
            // A value of zero stops the button from highlighting when clicked, so it reads as a
            // label.
            lblPressEnterToUnlock.Cell.HighlightsBy = 0;
            lblPressEnterToUnlock.AttributedTitle = new NSAttributedString(UIResources.lblPressEnterKeyToUnlock, styleDictionary);

            lblPressEnterToUnlock.SizeToFit();
            // Centres the sized button and places its top edge 30 points below the bottom of the
            // icon.
            lblPressEnterToUnlock.SetFrameOrigin(new CGPoint((boxWidth - lblPressEnterToUnlock.Frame.Width) / 2, (lockImage.Frame.Y) - 30 - lblPressEnterToUnlock.Frame.Height));
            // Return triggers the button, so in button mode pressing Enter calls unlock: without a
            // field.
            lblPressEnterToUnlock.KeyEquivalent = "\r";
            lblPressEnterToUnlock.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
            lblPressEnterToUnlock.Target = this;
            lblPressEnterToUnlock.Action = new ObjCRuntime.Selector("unlock:");
            box.AddSubview(lblPressEnterToUnlock);

            // Runs before every move to a superview, so each time the lock screen appears it
            // starts with an empty password and a message that matches the current lock mode.
            mainView.OnWillMoveToSuperview += (sender, e) => {

                Password = StringHelper.NSStringEmpty;

                var enterPasswordMsg = Kernel.LockService.CanLockWithWindowsPassword
                                                ? MsgResources.EnterCurrentUserPasswordToUnlock
                                                : MsgResources.EnterYourApplicationPasswordToUnlock;

                lblEnterPassword.AttributedStringValue = new NSAttributedString (enterPasswordMsg, styleDictionary);
                lblEnterPassword.SizeToFit();
                lblEnterPassword.SetFrameOrigin(new CGPoint((boxWidth - lblEnterPassword.Frame.Width) / 2, lockImage.Frame.Y - 30 - lblEnterPassword.Frame.Height));

                lblUnlock.SizeToFit();
                lblUnlock.SetFrameOrigin(new CGPoint((boxWidth - lblUnlock.Frame.Width) / 2, lockImage.Frame.Y - 30 - lblUnlock.Frame.Height));

                // A 200 by 22 field centred in the box, with its top 20 points below the message:
                // x = (800 - 200) / 2 = 300 and y = label.Y - 42.
                textBox.Frame = new CGRect ((float)(boxWidth - 200) / 2, lblEnterPassword.Frame.Y - 20 - 22, 200, 22);
            };

            // Runs only when the view has actually entered a window, because it needs the window
            // to set the first responder. It checks CanLockWithApplicationPassword, which is a
            // different property from the one used to choose the message.
            mainView.OnDidMoveToWindow += (sender, e) =>
            {
                if (mainView.Window != null)
                {
                    
                    lblUnlock.Hidden = true;

                    if (Kernel.LockService.CanLockWithApplicationPassword)
                    {
                        lblEnterPassword.Hidden = false;
                        textBox.Hidden = false;
                        textBox.Enabled = true;
                        
                        lblPressEnterToUnlock.Hidden = true;
                        lblPressEnterToUnlock.Enabled = false;

                        // Puts keyboard focus in the password field so typing goes straight into
                        // it.
                        var result = mainView.Window.MakeFirstResponder(textBox);

                    }
                    else
                    {
                        lblEnterPassword.Hidden = true;
                        textBox.Hidden = true;
                        textBox.Enabled = false;

                        lblPressEnterToUnlock.Hidden = false;
                        lblPressEnterToUnlock.Enabled = true;

                        var result = textBox.ResignFirstResponder();
                    }
                }
            };

			// The controller subscribes to its own event, so this handler swaps the screen into
			// the unlocking state before any outside subscriber runs.
			OnApplicationWillUnlock += (sender, e) => {

				var result = textBox.ResignFirstResponder();

				//We have to run the loop a little bit to make the FirstResponder takes effect
				NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(.001));

				// After this, only the unlocking text is visible and both input paths are
				// disabled, so a second unlock cannot be started.
				lblUnlock.Hidden = false;
                
               	lblEnterPassword.Hidden = true;

				textBox.Hidden = true;
                textBox.Enabled = false;
                
                lblPressEnterToUnlock.Hidden = true;
				lblPressEnterToUnlock.Enabled = false;
			};


			View = mainView;
        }

        [Export("raiseOnApplicationDidUnlock")]
        void RaiseOnApplicationDidUnlock()
        {
            // Copies the delegate into a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invoke.
            var ev = OnApplicationDidUnlock;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        [Export("RaiseOnApplicationWillUnlock")]
        void RaiseOnApplicationWillUnlock()
        {
            var ev = OnApplicationWillUnlock;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shake settings: the animation lasts half a second, has three left-right cycles, and
        /// moves 1% of the window width each way.
        /// </summary>
        static float WrongPasswordWindowsShakeDuration = 0.5f;
        static int WrongPasswordWindowsShakeCount = 3;
        static float WrongPasswordWindowsShakeWidthPercentage = 0.01f;

        /// <summary>
        /// Animates the window's frameOrigin along a keyframe path. For a window 1000 points wide
        /// at x = 200, the path goes to 190, then 210, three times, and closing the subpath returns
        /// it to 200. Setting the origin to its current location through the animator plays the
        /// animation without moving the window for good.
        /// </summary>
        void ShakeWindow()
        {


            var windowFrame = View.Window.Frame;

          

            var shakeAnimation = new CAKeyFrameAnimation ();

            var shakePath = new CGPath();
            shakePath.MoveToPoint(new CGPoint(windowFrame.GetMinX(), windowFrame.GetMinY()));
       
            for (var index = 0; index < WrongPasswordWindowsShakeCount; ++index)
            {
                shakePath.AddLineToPoint(new CGPoint(windowFrame.GetMinX() - windowFrame.Size.Width * WrongPasswordWindowsShakeWidthPercentage, windowFrame.GetMinY()));
                shakePath.AddLineToPoint(new CGPoint(windowFrame.GetMinX() + windowFrame.Size.Width * WrongPasswordWindowsShakeWidthPercentage, windowFrame.GetMinY()));
            }
            // Closing the subpath ends the path at the window's original origin, so the window
            // settles back where it started.
            shakePath.CloseSubpath();
            shakeAnimation.Path = shakePath;
            shakeAnimation.Duration = WrongPasswordWindowsShakeDuration;

            // Registers the animation under the frameOrigin key, so the animator's SetFrameOrigin
            // call below uses this path instead of the default animation.
            View.Window.Animations = NSDictionary.FromObjectAndKey (shakeAnimation, (NSString)"frameOrigin");
            ((NSWindow)View.Window.Animator).SetFrameOrigin(View.Window.Frame.Location);
        }

		/// <summary>
		/// The shared action of the field and the button. It reads Password, which the binding
		/// keeps in step with the field.
		/// </summary>
		[Export("unlock:")]
		void Unlock (NSObject sender)
		{
			try
			{
                if (Kernel.LockService.EnsureApplicationUnlocked((string)Password))
				{
                    // Switches the screen to the unlocking state before the UI is unlocked.
                    RaiseOnApplicationWillUnlock();
                    var result = Kernel.UIService.UnlockUI ();
                    // Performs the closeWindow selector after a 0.2 second delay rather than at
                    // once.
                    PerformSelector (new ObjCRuntime.Selector ("closeWindow"), null, 0.2);
				}
				else
				{
                    ShakeWindow();
				}
			}
			catch(Exception ex)
			{
				// Exceptions are logged and not rethrown, so the lock screen stays up.
				Managers.LogManager.HandleException(ex);
			}
		}
    }
}
