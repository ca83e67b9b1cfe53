/*
 * A view that shows a bit-flag value as a button titled with the comma-separated texts of every
 * available value whose bits overlap EnumValues. Clicking the button toggles a semitransient
 * popover holding MultipleEnumValuesSelectionViewController, seeded with the current values. When
 * the popover closes without being canceled, PopoverDelegate copies the controller's value back
 * into EnumValues. Both exported properties raise key-value change notices and refresh the title
 * and button width. Bindings named enumValues are also registered with a TwoWayBindingObserver,
 * while bindings starting with selectedValue go to the inner button.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Controls
{
    [Register("MultipleEnumValuesSelectorView")]
	public class MultipleEnumValuesSelectorView : NSView
	{
        #region Fields

        /// <summary>
        /// These key-value coding names are shared by the Export attributes, the change notices and
        /// Bind, so they must stay in step.
        /// </summary>
        private const string AvailableEnumValuesKey = "availableEnumValues";
        private const string EnumValuesKey = "enumValues";

		private readonly NSButton _button = new NSButton();
		private readonly MultipleEnumValuesSelectionViewController _viewController = new MultipleEnumValuesSelectionViewController();
		private readonly NSPopover _popover = new NSPopover();

		private Scaffolds.EnumValueModel[] _availableEnumValues;
		/// <summary>
		/// Starts at 30 points; UpdateView then sets it to the displayed title's width plus 20.
		/// </summary>
		private NSLayoutConstraint _widthConstraint;

		private int _enumValues;

        // Needs to keep a ref to it
        private TwoWayBindingObserver _bindingObserver;

        #endregion Fields

        #region Properties

		[Export(AvailableEnumValuesKey)]
		public Scaffolds.EnumValueModel[] AvailableEnumValues
		{
			get { return _availableEnumValues; }
            set
            {
                // UpdateView runs between the will-change and did-change notices, so observers are
                // told of the change after the title already matches.
                WillChangeValue(AvailableEnumValuesKey);

                _availableEnumValues = value;
                UpdateView();

                DidChangeValue(AvailableEnumValuesKey);
            }
		}

        [Export(EnumValuesKey)]
        public int EnumValues
        {
            get { return _enumValues; }
            set
            {
                WillChangeValue(EnumValuesKey);

                _enumValues = value;
                UpdateView();

                DidChangeValue(EnumValuesKey);
            }
        }

        #endregion Properties

        public MultipleEnumValuesSelectorView(CGRect frameRect) : base(frameRect)
        {
            Init();
        }

        public MultipleEnumValuesSelectorView()
        {
            Init();
        }

        public MultipleEnumValuesSelectorView(IntPtr handle) : base(handle)
        {
            Init();
        }

        public MultipleEnumValuesSelectorView(NSObjectFlag t) : base(t)
        {
            Init();
        }

        public MultipleEnumValuesSelectorView(NSCoder coder) : base(coder)
        {
            Init();
        }

        #region Public Methods

        #region Obsolete

        [Obsolete]
        public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            if (binding.StartsWith("selectedValue"))
            {
                _button.Bind(binding, observable, keyPath, options);
            }
            else if (string.Equals(binding, EnumValuesKey))
            {
                // enumValues is bound on this view itself and also registered with the observer
                // under the same key, together with its keyPath and observable.
                base.Bind(EnumValuesKey, observable, keyPath, options);
                _bindingObserver.AddObserver(EnumValuesKey, keyPath, observable);
            }
            else
            {
                base.Bind(binding, observable, keyPath, options);
            }
        }

        [Obsolete]
        public override void Unbind(string binding)
        {
            // Any name starting with selectedValue removes the button's plain selectedValue
            // binding, whatever the suffix was.
            if (binding.StartsWith("selectedValue"))
            {
                _button.Unbind("selectedValue");
            }
            else if (string.Equals(binding, EnumValuesKey))
            {
                base.Unbind(EnumValuesKey);
                _bindingObserver.RemoveObserver(EnumValuesKey);
            }
            else
            {
                base.Unbind(binding);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Observer registrations are cleared before base disposal.
            _bindingObserver.Clear();
            base.Dispose(disposing);
        }

        #endregion Public Methods

        #region Private Methods

        private void Init()
        {
            // The observer is created first on every constructor path, because Bind, Unbind and
            // Dispose call it directly.
            _bindingObserver = new TwoWayBindingObserver(this);

            _button.TranslatesAutoresizingMaskIntoConstraints = false;
			_button.BezelStyle = NSBezelStyle.SmallSquare;
			_button.SetButtonType(NSButtonType.MomentaryPushIn);
			_button.Activated += _button_Activated;

            _popover.ContentViewController = _viewController;
            _viewController.Close += (s, e) => { _popover?.Close(); };
			_popover.Delegate = new PopoverDelegate(this);
            // The popover size is taken from the controller view's frame once, at construction.
            _popover.ContentSize = _popover.ContentViewController.View.Frame.Size;
            _popover.Animates = true;
            _popover.Behavior = NSPopoverBehavior.Semitransient;

			AddSubview(_button);

            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0)
            });

            // The width and height constraints live on the button itself, while the left and top
            // constraints pin it to this view's top-left corner.
            _widthConstraint = NSLayoutConstraint.Create(_button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 30);
			_button.AddConstraints(new[]
			{
				_widthConstraint,
				NSLayoutConstraint.Create(_button, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 22)
			});

            UpdateView();
        }

		private void UpdateView()
		{
			// Nothing changes until AvailableEnumValues is set, so setting EnumValues first leaves
			// the title untouched.
			if (AvailableEnumValues == null) return;

            var values = string.Empty;
			foreach (var value in AvailableEnumValues)
			{
				// A value matches if any of its bits are set. Example: with A=1, B=2, C=4 and
				// EnumValues 5, the text becomes "A, C". An entry whose value is 0 never matches.
				if ((value.Value & EnumValues) != default(int))
				{
					values += value.Text + ", ";
				}
			}

			// Strips the trailing ", "; an empty list stays empty and gives an empty title.
			if (values.Length >= 2)
			{
				values = values.Substring(0, values.Length - 2);
			}

			// The title is truncated to the view width minus 20, while the tooltip keeps the full
			// list; the button width then follows the truncated title.
			_button.Title = values.TruncateToWidth(Frame.Width - 20, NSFont.SystemFontOfSize(12));
			_button.ToolTip = values;

			var size = _button.Title.GetStringSize(NSFont.SystemFontOfSize(12));
            var width = size.Width + 20;
			_widthConstraint.Constant = width;
        }

        private void _button_Activated(object sender, EventArgs e)
        {
            // A click while the popover is shown only closes it; DidClose then decides whether the
            // edits are kept.
            if (_popover.Shown)
            {
                _popover.Close();
                return;
            }

            // Reset comes before seeding, so each opening starts from the current
            // AvailableEnumValues and EnumValues.
            _viewController.Reset();
            _viewController.AvailableEnumValues = AvailableEnumValues;
            _viewController.EnumValues = EnumValues;

            _popover.Show(_button.Bounds, _button, NSRectEdge.MaxYEdge);
        }

        #endregion

        #region Nested Classes

        private class PopoverDelegate : NSPopoverDelegate
		{
			private readonly MultipleEnumValuesSelectorView _owner;

			public PopoverDelegate(MultipleEnumValuesSelectorView owner)
			{
				_owner = owner;
			}

			public override void DidClose(NSNotification notification)
			{
				// A canceled popover leaves EnumValues unchanged; otherwise the setter refreshes
				// the title and raises the change notice.
				if (_owner._viewController.Canceled) return;
                _owner.EnumValues = _owner._viewController.EnumValues;
            }
		}

		#endregion
	}
}
