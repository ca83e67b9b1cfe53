/*
 * Draws a password strength meter: a framed box whose inner bar is filled in a color picked from
 * the current strength, with a quality label centered on it. A strength arrives in one of two
 * ways. The exported "password" binding runs the estimator chosen in the data source settings. The
 * exported "strength" binding, or a direct call to SetPasswordStrengthValue, supplies a number
 * instead. Each path stores the number, refreshes the label text and marks the view for redraw,
 * and DrawRect then paints from the stored values.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using System;
using PasswordStrengthCalculator = Daldevel.RemoteDesktopManager.PasswordStrengthCalculator;

namespace Client.Controls
{
    [Register("PasswordQualityView")]
    public class PasswordQualityView : NSView
    {
        #region Private Fields

        /// <summary>
        /// Text attributes shared by every instance, built once in the static constructor: a white
        /// foreground and a bold 11-point system font.
        /// </summary>
        static readonly NSDictionary _viewAttributes;

        #endregion

        static PasswordQualityView()
        {
            var font = NSFont.BoldSystemFontOfSize(11);

            // Attributed string attributes
            var textColor = NSColor.White;
            var shadow = new NSShadow();
            shadow.ShadowColor = NSColor.White;
            shadow.ShadowOffset = new CGSize(0, -1);
            shadow.ShadowBlurRadius = 0;
            _viewAttributes = NSDictionary.FromObjectsAndKeys(new object[] { textColor, font }, new object[] { AppkitConstants.NSForegroundColorAttributeName, AppkitConstants.NSFontAttributeName });
        }

        #region Private Fields

        private NSString _password = StringHelper.NSStringEmpty;
        /// <summary>
        /// -1 means there is no estimate yet; DrawBarFromText then draws only the empty frame, with
        /// no bar or label.
        /// </summary>
        private int _passwordStrength = -1;
        private string _text;

        #endregion

        #region Constructors

        public PasswordQualityView(IntPtr handle) : base (handle)
        {
        }

        public PasswordQualityView(NSObjectFlag t) : base (t)
        {
        }

        public PasswordQualityView(NSCoder coder) : base (coder)
        {
        }

        public PasswordQualityView()
        {
        }

        #endregion

        #region Public Properties

        public int Value
        {
            get
            {
                return _passwordStrength;
            }
        }

       /// <summary>
       /// Bound key "password": each assignment re-estimates strength. Zxcvbn and ZxcvbnUpdate use
       /// the same estimator; for any other setting the switch matches nothing and the previous
       /// strength stays.
       /// </summary>
       [Export("password")]
        private NSString InternalPassword
        {
            get { return _password; }
            set
            {
                _password = value;
                switch (ConnectionManager.DataSourceSettings.PasswordStrengthMethod)
                {
                    case PasswordStrengthCalculator.Zxcvbn:
                    case PasswordStrengthCalculator.ZxcvbnUpdate:
                        SetPasswordStrengthValue(PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod((string)_password));
                        break;

                    case PasswordStrengthCalculator.Google:
                        SetPasswordStrengthValue(PasswordQualityHelper.EstimatePasswordWithGoogleMethod((string)_password));
                        break;
                }
            }
        }

        [Export("strength")]
        private int InternalStrength
        {
            get
            {
                return Value;
            }
            set
            {
                // The will/did pair around the update lets observers of the "strength" key see the
                // new value.
                WillChangeValue("strength");
                SetPasswordStrengthValue(value);
                DidChangeValue("strength");
            }
        }

        private string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        #endregion

        #region Public Methods

        public override void DrawRect(CGRect dirtyRect)
        {
            DrawBarFromText(Text, PasswordQualityView._viewAttributes, _passwordStrength, Bounds);
        }

        public void SetPasswordStrengthValue(int strength)
        {
            SetPasswordStength(strength);
            // The label is derived from the stored value, and NeedsDisplay makes AppKit call
            // DrawRect to repaint both bar and label.
            Text = PasswordStrengthManager.GetQualityText(Value);
            NeedsDisplay = true;
        }

        #endregion

        #region Private Methods

        private void DrawBarFromText(string text, NSDictionary attributes, int percent, CGRect rect)
        {
            // The whole rect is first cleared to the control color, then a gray line is stroked
            // along each of the four edges.
            NSColor.Control.Set();
            NSBezierPath.FromRect(rect).Fill();

            NSColor.Gray.Set();

            NSBezierPath.StrokeLine(new CGPoint(0, 0), new CGPoint(0, rect.Height - 1));
            NSBezierPath.StrokeLine(new CGPoint(0, rect.Height), new CGPoint(rect.Width - 1, rect.Height));
            NSBezierPath.StrokeLine(new CGPoint(rect.Width, rect.Height), new CGPoint(rect.Width, 1));
            NSBezierPath.StrokeLine(new CGPoint(rect.Width, 0), new CGPoint(1, 0));

            if (percent < 0)
                return;

            // The bar is inset one point on each side and always spans the full inner width; only
            // its fill color depends on the strength. Its copy is widened by one when the integer
            // part of the width is even. A 100-wide view gives 98, which is widened to 99, while
            // 101 gives 99, which stays.
            var barRect = new CGRect(rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
            var barRectCopy = new CGRect(barRect.X, barRect.Y, barRect.Width, barRect.Height);

            if (((int)barRectCopy.Width & 1) == 0) // Since rect is float, must make sure its odd but not with float non round value such as 125.0001
                barRectCopy.Width = barRectCopy.Width + 1;

            Daldevel.RemoteDesktopManager.Managers.PasswordStrengthManager.GetQualityColor(percent).SetFill();

            NSGraphics.RectFill(barRectCopy);

            CGSize stringSize = ((NSString)text).StringSize(attributes);

            var x = rect.Width;

            // Centering uses the full view width: with a width of 100 and a 40-wide label, x = 1 +
            // (100 - 40) / 2 = 31.
            nfloat pointX = (barRect.X + (x - stringSize.Width) / 2);
            nfloat pointY = (barRect.Y + ((rect.Height - stringSize.Height) / 2));

            ((NSString)text).DrawString(new CGPoint(pointX, pointY), attributes);
        }

        private void SetPasswordStength(int passwordStrength)
        {
            _passwordStrength = passwordStrength;
        }
        #endregion
    }
}
