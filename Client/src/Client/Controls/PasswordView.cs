/*
 * Composes a password entry control in one horizontal Auto Layout row: a text field, an optional
 * reveal-toggle button and an optional options button. UpdateVueConstraints rebuilds that row
 * whenever ShowOptionButton or ShowToggleButton changes and when the view enters a window, so the
 * row matches the current visibility flags. The view is the field's delegate, turning each edit
 * into a change notice for its "value" key, and value bindings are forwarded to the field and both
 * buttons. A key-value observer on the field's text calls ShowPasswordStrengthBalloon. That method
 * records a reveal through the touch connection and may resolve sensitive values while the text is
 * shown.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;

namespace Client.Controls
{
    [Register("PasswordView")]
    public class PasswordView : NSView
    {
        #region Binding Keys

        /// <summary>
        /// The bindings pages make to the field's text and to its enabled state.
        /// </summary>
        public const string ValueKey = "value";
        public const string EnabledKey = "enabled";

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the stringValue observation started in Initialize, which calls
        /// ShowPasswordStrengthBalloon on each text change.
        /// </summary>
        private readonly ObservingHandler _observingHandler = new ObservingHandler();

        private readonly NSButton _optionsButton = new NSButton();
        private readonly PasswordTextField _passwordTextField = new PasswordTextField();
        private readonly NSButton _toggleButton = new NSButton();
        /// <summary>
        /// Names the subviews for visual format strings: "_PasswordField" is added in Initialize,
        /// and each button's name is added every time that button is laid out.
        /// </summary>
        private readonly NSMutableDictionary _viewDictionnary = new NSMutableDictionary();

        /// <summary>
        /// Set once a reveal has been recorded for the touch connection, so later text changes
        /// while the text is shown don't record it again.
        /// </summary>
        private bool _canDisplayBalloonTip;
        private Connection _clientTouchConnection;
        private NSDictionary _heightDictionary;
        /// <summary>
        /// Off by default, so ShowToggleButton reports false and the toggle stays out of the layout
        /// until a caller enables it.
        /// </summary>
        private bool _isToggleButtonEnabled = false;
        private bool _shouldShowOptionButton = true;

        #endregion


        #region Constructors

        public PasswordView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public PasswordView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Unlike the other constructors, this one skips Initialize, so no field is added, no
        /// layout is built and no observer is started.
        /// </summary>
        public PasswordView(NSObjectFlag t) : base(t)
        {

        }

        public PasswordView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public PasswordView()
        {
            Initialize();
        }

        #endregion

        #region Public Properties

        public bool ShowOptionButton
        {
            get { return _shouldShowOptionButton; }
            set
            {
                if (_shouldShowOptionButton != value)
                {
                    _shouldShowOptionButton = value;
                    UpdateVueConstraints();
                }
            }
        }

        /// <summary>
        /// Enabling is only a request. The getter also asks SecurityManager whether revealing is
        /// allowed, passing the explicit or inherited touch connection, or null and true when
        /// neither exists.
        /// </summary>
        public bool ShowToggleButton
        {
            get
            {
                var touchConnection = TouchConnection ?? TouchConnectionProvider?.TouchConnection;

                if (_isToggleButtonEnabled)
                {
                    return touchConnection == null
                        ? SecurityManager.AllowRevealPassword(null, true)
                        : SecurityManager.AllowRevealPassword(touchConnection, false);
                }

                return false;
            }
            set
            {
                if (_isToggleButtonEnabled != value)
                {
                    _isToggleButtonEnabled = value;
                    UpdateVueConstraints();
                }
            }
        }

        public PasswordTextField TextField => _passwordTextField;

        public Connection TouchConnection
        {
            get { return _clientTouchConnection; }
            set { _clientTouchConnection = value; }
        }

        /// <summary>
        /// The names the entry pages bind a password view by: its value and enabled state, and the VPN
        /// page's VPN state, usage and cell value.
        /// </summary>
        public const string ValueProperty = "value";
        public const string EnabledProperty = "enabled";
        public const string VpnEnabledProperty = "vpnEnabled";
        public const string UsageProperty = "usage";
        public const string CellValue = "cellValue";

        [Export("value")]
        public string Value => _passwordTextField.StringValue;

        protected NSButton OptionButton => _optionsButton;

        public NSButton ToggleButton => _toggleButton;

        #endregion

        #region Private Properties

        /// <summary>
        /// Walks up the superview chain and returns the first ancestor implementing
        /// ITouchConnection, or null once the chain runs out; the as-cast tolerates the null
        /// reached at the top.
        /// </summary>
        private ITouchConnection TouchConnectionProvider
        {
            get
            {
                var view = (NSView)this;
                do
                {
                    view = view.Superview;

                    var touch = view as ITouchConnection;
                    if (touch != null)
                    {
                        return touch;
                    }

                } while (view != null);

                return null;
            }
        }

        #endregion

        #region IBindActions Members

        [Obsolete]
        public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            // Every binding whose name starts with the value binding name goes to the field and
            // both buttons instead of this view; any other binding is handled by NSView.
            if (binding.StartsWith(AppkitConstants.NSValue))
            {
                _passwordTextField.Bind(binding, observable, keyPath, options);
                _toggleButton.Bind(binding, observable, keyPath, options);
                _optionsButton.Bind(binding, observable, keyPath, options);
            }
            else
            {
                base.Bind(binding, observable, keyPath, options);
            }
        }
        #endregion

        #region Event Members

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();

            if (Window != null)
            {
                // Layout is rebuilt on entering a window because ShowToggleButton depends on a
                // touch connection that may come from ancestors, which can differ once the view is
                // placed in a window.
                UpdateVueConstraints();
            }
        }

        #endregion

        #region NSTextField Delegate

        [Export("controlTextDidChange:")]
        private void ControlTextDidChange(NSNotification notification)
        {
            // The exported Value reads straight from the field, so this empty will/did pair is
            // what tells observers of "value" that each keystroke changed it.
            WillChangeValue("value");
            DidChangeValue("value");
        }

        #endregion
    
        #region Private Methods

        private void UpdateVueConstraints()
        {
            // Collects every constraint except this view's own width and height. Sizing set from
            // outside therefore survives, while the row constraints from an earlier call are
            // removed rather than stacked.
            var l = new List<NSLayoutConstraint>();

            if (Constraints != null)
            {
                foreach (var item in Constraints)
                {
                    if (item.FirstItem == this)
                    {
                        if (item.FirstAttribute == NSLayoutAttribute.Width)
                            continue;

                        if (item.FirstAttribute == NSLayoutAttribute.Height)
                            continue;
                    }
                    l.Add(item);
                }
            }
              
            RemoveConstraints(l.ToArray());
            // Both buttons leave the view and rejoin only if their flag is still on, so a hidden
            // button leaves no gap.
            _toggleButton.RemoveFromSuperview();
            _optionsButton.RemoveFromSuperview();

            AddConstraint(NSLayoutConstraint.Create((NSObject)_passwordTextField, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.CenterY, 1f, 0f));

            AddConstraints(NSLayoutConstraint.FromVisualFormat(("H:|-[_PasswordField]"), 0, _heightDictionary, _viewDictionnary));
    
            // Grows into the row format. With both buttons shown it ends as
            // "H:|-[_PasswordField]-[_toggleButton]-[_optionsButton]|", and with neither as
            // "H:|-[_PasswordField]|"; the final bar pins the last item to the right edge.
            var visualFormatConstraint = ("H:|-[_PasswordField]");
    
            if (ShowToggleButton)
            {
                AddSubview(_toggleButton);
                _viewDictionnary.Add(new NSString("_toggleButton"), _toggleButton);

                AddConstraint(NSLayoutConstraint.Create((NSObject)_toggleButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.CenterY, 1f, 0f));
                // The toggle sits one point right of the field, two points shorter than it and 20
                // points wide, centered vertically like the field.
                AddConstraint(NSLayoutConstraint.Create((NSObject)_toggleButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject)(TextField), NSLayoutAttribute.Right, 1f, 1f));
                AddConstraint(NSLayoutConstraint.Create((NSObject)_toggleButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (NSObject)_passwordTextField, NSLayoutAttribute.Height, 1, -2));
                AddConstraint(NSLayoutConstraint.Create((NSObject)_toggleButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 20f));

                AddConstraints(NSLayoutConstraint.FromVisualFormat(("[_toggleButton(20)]"), 0, _heightDictionary, _viewDictionnary));    
                visualFormatConstraint += ("-[_toggleButton]");
            }
    
            if (ShowOptionButton)
            {
                AddSubview(_optionsButton);
                _viewDictionnary.Add(new NSString("_optionsButton"), _optionsButton);
                AddConstraint(NSLayoutConstraint.Create((NSObject)_optionsButton, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.CenterY, 1f, 0f));
                // The options button follows the toggle when that is shown, and otherwise follows
                // the field directly.
                AddConstraint(NSLayoutConstraint.Create(_optionsButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ShowToggleButton ? (NSObject)ToggleButton : (NSObject)TextField, NSLayoutAttribute.Right, 1, 1));
                AddConstraint(NSLayoutConstraint.Create((NSObject)_optionsButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, (NSObject)_passwordTextField, NSLayoutAttribute.Height, 1, -2));
                AddConstraint(NSLayoutConstraint.Create((NSObject)_optionsButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 20f));
                AddConstraints(NSLayoutConstraint.FromVisualFormat(("[_optionsButton(20)]"), 0, _heightDictionary, _viewDictionnary));
                visualFormatConstraint += ("-[_optionsButton]");
            }

            visualFormatConstraint += ("|");

            AddConstraints(NSLayoutConstraint.FromVisualFormat(visualFormatConstraint, (NSLayoutFormatOptions) 0, new NSDictionary(), _viewDictionnary));
        }
        
        private void Initialize()
        {
            // Being the delegate routes controlTextDidChange: to this view's export.
            _passwordTextField.WeakDelegate = this;
            _passwordTextField.TranslatesAutoresizingMaskIntoConstraints = false;
            _passwordTextField.SizeToFit();
            AddSubview(_passwordTextField);

            // The name must match the one used in every visual format string in
            // UpdateVueConstraints.
            _viewDictionnary.Add(new NSString("_PasswordField"), _passwordTextField);

            _heightDictionary = NSDictionary.FromObjectAndKey(new NSNumber(22), new NSString("height"));

            _toggleButton.TranslatesAutoresizingMaskIntoConstraints = false;
            _toggleButton.BezelStyle = NSBezelStyle.SmallSquare;
            _toggleButton.Cell.ImageScale = NSImageScale.ProportionallyDown;
            _toggleButton.ImagePosition = NSCellImagePosition.ImageOnly;
            _toggleButton.SetButtonType(NSButtonType.MomentaryPushIn);
            // The selector matches the exported Toggle method, which flips whether the field shows
            // its text.
            _toggleButton.Action = new ObjCRuntime.Selector("toggle");
            _toggleButton.Target = this;

            _optionsButton.TranslatesAutoresizingMaskIntoConstraints = false;
            _optionsButton.BezelStyle = NSBezelStyle.SmallSquare;
            _optionsButton.SetButtonType(NSButtonType.MomentaryPushIn);

            // Runs after the subviews are configured; the toggle is not placed yet because the
            // enable flag starts false.
            UpdateVueConstraints();

            _observingHandler.StartObserving(TextField, "stringValue", NSKeyValueObservingOptions.New, ShowPasswordStrengthBalloon);
        }

        private void ShowPasswordStrengthBalloon()
        {
            var touchConnection = TouchConnection;

            if (touchConnection == null)
                touchConnection = TouchConnectionProvider?.TouchConnection;

            // A reveal is recorded only when a touch connection exists, none was recorded yet and
            // the text is shown. If the user cancels the message, the method returns at once,
            // leaving the flag unset and skipping sensitive-value resolution.
            if (touchConnection != null && !_canDisplayBalloonTip && _passwordTextField.ShowsText)
            {
                OpenSessionComment messageBox;
                try
                {
                    messageBox = ConnectionManager.GetMessagePasswordRevealed(touchConnection);
                }
                catch (UserCancelConnectionException)
                {
                    return;
                }
                // A clone of the connection is passed, and the flag is set only after this call
                // returns.
                DataEntryConnectionTypeManager.TouchViewPassword(touchConnection.Clone(true, true), messageBox);
                _canDisplayBalloonTip = true;
            }

            if (_passwordTextField.ShowsText)
            {
                if (DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties)
                {
                    // Writing StringValue can notify the stringValue observer again and re-enter
                    // this method. Assigning only when the resolved text differs lets a pass that
                    // resolves to the same text end there.
                    var resolvedValue = ActionService.ResolveSensitiveOrPassword(TextField.StringValue);
                    if (resolvedValue != TextField.StringValue)
                        TextField.StringValue = resolvedValue;
                }
            }
        }

        #endregion

        #region Action

        [Export("toggle")]
        private void Toggle()
        {
            _passwordTextField.ToggleTextShown();
        }

        #endregion
    }
}
