/*
 * Builds AppKit form layouts with Auto Layout: a UIGrid holds UIBox sections, each box holds UIRow
 * rows of UICell wrappers around native controls, and GetView or EmbedUnder turns the whole tree
 * into a scroll view. Each cell subclass creates its native view in its constructor and fixes its
 * own height, paddings and width rule, so NativeView-based members such as Visible work only after
 * construction has run Initialize. Layout runs bottom-up: the grid loads boxes and each box loads
 * rows from the last to the first, pinning each bottom to the top of the item below it. The bottom
 * and height constraints kept on a box let its Visible setter collapse it to no height and no gap.
 * A row's VisibilityChanged event makes its box recompute its height.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.UIGrid {
    /// <summary>
    /// Push button cell; the rectangle flag picks a SmallSquare bezel over a Rounded one, and that
    /// bezel alone decides Height.
    /// </summary>
    public class UIButtonCell : UIControlCell {
        /// <summary>
        /// Side of a square image button, and the height reported for any SmallSquare button.
        /// </summary>
        private const float SQUARE_BUTTON_SIZE = 20f;

        /// <summary>
        /// The parameterless base leaves the cell flexible, then the button is sized to its title
        /// and its width fixed; for example, a title that fits in 64 points gives Width 64 and
        /// Flexible false.
        /// </summary>
        public UIButtonCell (string text, bool rectangle)
        {
            Initialize (text, rectangle);
            // Must follow Initialize, which is where NativeButton is created.
            NativeButton.SizeToFit ();
            Flexible = false;
            Width = (float) NativeButton.Frame.Width;
        }

        /// <summary>
        /// A rounded text button, as most text buttons are made.
        /// </summary>
        public UIButtonCell (string text) : this (text, false)
        {
        }

        /// <summary>
        /// A square image button, as most image buttons are made.
        /// </summary>
        public UIButtonCell (NSImage image) : this (image, true)
        {
        }

        /// <summary>
        /// Fixed-width text button: the base width constructor leaves Flexible false, and the
        /// button is not sized to its title.
        /// </summary>
        public UIButtonCell (string text, float size, bool rectangle) : base (size)
        {
            Initialize (text, rectangle);
        }

        /// <summary>
        /// The base constructor sets Width to 20; a rectangle stays 20 by 20, while a rounded
        /// button gets a 30 by 20 frame and Width is raised to 30 to match.
        /// </summary>
        public UIButtonCell (NSImage image, bool rectangle) : base (SQUARE_BUTTON_SIZE)
        {
            // The button is built with an empty title, then the image is attached and shown alone.
            Initialize (string.Empty, rectangle);
            NativeButton.Image = image;
            NativeButton.ImageScaling = NSImageScale.ProportionallyDown;
            NativeButton.ImagePosition = NSCellImagePosition.ImageOnly;

            if (rectangle) {
                NativeButton.Frame = new CGRect (NativeButton.Frame.X, NativeButton.Frame.Y, SQUARE_BUTTON_SIZE, SQUARE_BUTTON_SIZE);
            } else {
                float width = 30f;
                NativeButton.Frame = new CGRect (NativeButton.Frame.X, NativeButton.Frame.Y, width, SQUARE_BUTTON_SIZE);
                Width = width;
            }
        }

        /// <summary>
        /// Subscriptions go straight to NativeButton's own event, so removing a handler needs the
        /// same delegate instance that was added.
        /// </summary>
        public event EventHandler Activated {
            add { NativeButton.Activated += value; }
            remove { NativeButton.Activated -= value; }
        }

        public override float Height {
            get {
                // SmallSquare comes only from rectangle in Initialize: rectangle buttons report
                // 20, all others 21.
                return this.NativeButton.BezelStyle != NSBezelStyle.SmallSquare ? 21f : SQUARE_BUTTON_SIZE;
            }
        }

        public NSButton NativeButton {
            get;
            private set;
        }

        public override NSControl NativeControl {
            get { return NativeButton; }
        }

        public override NSView NativeView {
            get { return NativeButton; }
        }

        /// <summary>
        /// Every constructor calls this before touching NativeButton; it also sets the cell's
        /// paddings.
        /// </summary>
        private void Initialize (string text, bool rectangle)
        {
            this.NativeButton = new NSButton {
                Title = text,
                BezelStyle = rectangle ? NSBezelStyle.SmallSquare : NSBezelStyle.Rounded,
                Bordered = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // MomentaryPushIn makes the button highlight while pressed rather than keep an on
            // state.
            this.NativeButton.SetButtonType(NSButtonType.MomentaryPushIn);

            // With Height 21 this gives GetMinimumRowHeight 6 + 21 = 27 for a rounded button.
            this.TopPadding = 6f;
            this.RightPadding = 8f;
        }
    }

    /// <summary>
    /// Check box cell, 14 high with 3 points of top padding, so its minimum row height is 17.
    /// </summary>
    public class UICheckBoxCell : UIControlCell {
        public UICheckBoxCell (string text)
        {
            Initialize (text);
        }

        /// <summary>
        /// The width constructor fixes Width and leaves Flexible false; the parameterless one
        /// leaves the cell flexible until FitCellWidthToContent.
        /// </summary>
        public UICheckBoxCell (string text, float width) : base (width)
        {
            Initialize (text);
        }

        public override float Height => 14f;

        public NSButton NativeButton {
            get;
            private set;
        }

        /// <summary>
        /// Sizes the check box to its title and fixes that width, so the cell does not stretch.
        /// </summary>
        public void FitCellWidthToContent ()
        {
            // Reads the frame SizeToFit produces, so the fixed width follows the title at the time
            // of the call.
            NativeButton.SizeToFit ();
            Flexible = false;
            Width = (float) NativeButton.Frame.Width;
        }

        public override NSControl NativeControl {
            get { return NativeButton; }
        }

        public override NSView NativeView {
            get { return NativeButton; }
        }

        private void Initialize (string text)
        {
            this.NativeButton = new NSButton {
                Title = text,
                Bordered = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // The Switch type turns this bordered button into a check box with its title beside
            // it.
            this.NativeButton.SetButtonType(NSButtonType.Switch);

            this.TopPadding = 3f;
            this.RightPadding = 8f;
        }
    }

    /// <summary>
    /// Borderless image button whose single size value sets Width (through the base), the square
    /// frame and Height.
    /// </summary>
    public class UIImageButtonCell : UIControlCell {
        /// <summary>
        /// Kept for Height, since the base only stores the width.
        /// </summary>
        private readonly float size;

        public UIImageButtonCell (NSImage image, float size) : base (size)
        {
            this.NativeButton = new NSButton {
                Image = image,
                BezelStyle = NSBezelStyle.RegularSquare,
                Bordered = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                ImageScaling = NSImageScale.ProportionallyDown
            };
            // A square frame of the given size, keeping the current origin.
            this.NativeButton.Frame = new CGRect (NativeButton.Frame.X, NativeButton.Frame.Y, size, size);

            this.size = size;

            this.NativeButton.SetButtonType(NSButtonType.MomentaryPushIn);

            this.TopPadding = 8f;
            this.RightPadding = 8f;
        }

        public override float Height => size;

        public NSButton NativeButton {
            get;
            private set;
        }

        public override NSControl NativeControl {
            get { return NativeButton; }
        }

        public override NSView NativeView {
            get { return NativeButton; }
        }
    }

    /// <summary>
    /// Pop-up menu cell; the cell adds no items itself, so menu content is set through
    /// NativeButton.
    /// </summary>
    public class UIPopUpButtonCell : UIControlCell {
        public UIPopUpButtonCell ()
        {
            Initialize ();
        }

        public UIPopUpButtonCell (float width) : base (width)
        {
            Initialize ();
        }

        /// <summary>
        /// Both constructors call this before NativeButton is used.
        /// </summary>
        private void Initialize ()
        {
            this.NativeButton = new NSPopUpButton {
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            this.TopPadding = 6f;
            this.RightPadding = 8f;
        }

        /// <summary>
        /// With TopPadding 6 the minimum row height is 27.
        /// </summary>
        public override float Height => 21f;

        public NSPopUpButton NativeButton {
            get;
            private set;
        }

        public override NSControl NativeControl {
            get { return NativeButton; }
        }

        public override NSView NativeView {
            get { return NativeButton; }
        }
    }

    /// <summary>
    /// Date picker cell showing the given elements, by default both the date and the hour and
    /// minute.
    /// </summary>
    public class UIDatePickerCell : UIControlCell {
        public UIDatePickerCell (NSDatePickerElementFlags elements = NSDatePickerElementFlags.HourMinute | NSDatePickerElementFlags.YearMonthDateDay)
        {
            Initialize (elements);
        }

        public UIDatePickerCell (int width, NSDatePickerElementFlags elements = NSDatePickerElementFlags.HourMinute | NSDatePickerElementFlags.YearMonthDateDay) : base (width)
        {
            Initialize (elements);
        }

        /// <summary>
        /// Sets the elements before anything else reads NativePicker.
        /// </summary>
        private void Initialize (NSDatePickerElementFlags elements)
        {
            NativePicker = new NSDatePicker {
                DatePickerElements = elements,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            TopPadding = 3f;
            RightPadding = 8f;
        }

        /// <summary>
        /// With TopPadding 3 the minimum row height is 29.
        /// </summary>
        public override float Height => 26f;

        public NSDatePicker NativePicker {
            get;
            private set;
        }

        public override NSControl NativeControl {
            get { return NativePicker; }
        }

        public override NSView NativeView {
            get { return NativePicker; }
        }
    }

    /// <summary>
    /// Empty view that only takes up room in a row; without a width it is flexible, with one it
    /// holds that width.
    /// </summary>
    public class UISpaceCell : UICell {
        NSView nativeView;

        public UISpaceCell ()
        {
            Initialize ();
        }

        /// <summary>
        /// The int and float constructors both pass the width to the base.
        /// </summary>
        public UISpaceCell (int width) : base (width)
        {
            Initialize ();
        }

        public UISpaceCell (float width) : base (width)
        {
            Initialize ();
        }

        public override float Height => 22f;

        public override NSView NativeView {
            get { return this.nativeView; }
        }

        private void Initialize ()
        {
            this.nativeView = new NSView {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // No top padding, so GetMinimumRowHeight equals Height, 22.
            TopPadding = 0;
            RightPadding = 8f;
        }
    }

	/// <summary>
	/// Editable, bezeled combo box cell; items and value are set through NativeComboBox.
	/// </summary>
	public class UIComboBoxCell : UIControlCell
	{
		public UIComboBoxCell ()
		{
			Initialize ();
		}

		public UIComboBoxCell (float width) : base (width)
		{
		    Initialize ();
		}

	    /// <summary>
	    /// Both constructors call this before NativeComboBox is used.
	    /// </summary>
	    private void Initialize()
	    {
	        NativeComboBox = new NSComboBox() {
	            Bordered = true,
	            TranslatesAutoresizingMaskIntoConstraints = false,
                DrawsBackground = true,
                Bezeled = true
            };

            // With Height 20 the minimum row height is 25.
            TopPadding = 5f;
            RightPadding = 8f;
        }

	    public override float Height => 20f;

	    public NSComboBox NativeComboBox
	    {
	        get;
	        private set;
	    }

	    public override NSControl NativeControl
	    {
	        get
	        {
	            return NativeComboBox;
	        }
	    }

	    public override NSView NativeView
	    {
	        get
	        {
	            return NativeComboBox;
	        }
	    }
	}

    /// <summary>
    /// Read-only, borderless, right-aligned text field used as a label; by default a colon is
    /// appended, so "Name" shows as "Name:".
    /// </summary>
    public class UILabelCell : UICell
    {
        public UILabelCell (string text, bool withColon = true, bool hidden = false, float leftPadding = 0f, float prefWidth = 0f, bool bold = false)
        {
            // Must run first, because Visible and the font below act on NativeLabel.
            Initialize (text, withColon);

            // A preferred width fixes the cell's width, as the width constructor does.
            if (prefWidth > 0f) {
                Width = prefWidth;
                Flexible = false;
            }

            LeftPadding = leftPadding;
            // Visible sets Hidden on NativeView, which is null until Initialize has run.
            Visible = !hidden;

            // Bold uses the standard system font size, so only the weight changes.
            if (bold)
                NativeLabel.Font = NSFont.BoldSystemFontOfSize (NSFont.SystemFontSize);
        }

        /// <summary>
        /// Fixed-width label; unlike the other constructor it keeps default padding and visibility
        /// and is never bold.
        /// </summary>
        public UILabelCell (string text, float width, bool withColon = true) : base (width)
        {
            Initialize (text, withColon);
        }

        public override float Height => 17f;

        public NSTextField NativeLabel {
            get;
            private set;
        }

        public override NSView NativeView {
            get { return NativeLabel; }
        }

        /// <summary>
        /// Sizes the label to its text and fixes that width, so the cell does not stretch.
        /// </summary>
        public void FitCellWidthToContent ()
        {
            // Reads the frame SizeToFit produces, so the width follows the text, colon included.
            NativeLabel.SizeToFit ();
            Flexible = false;
            Width = (float) NativeLabel.Frame.Width;
        }

        private void Initialize (string text, bool withColon)
        {
            this.NativeLabel = new NSTextField();
            // The colon is added once here; later changes to StringValue go through NativeLabel
            // and get none.
            this.NativeLabel.StringValue = withColon ? (text + ":") : text;
            this.NativeLabel.Editable = false;
            this.NativeLabel.Selectable = false;
            this.NativeLabel.DrawsBackground = false;
            this.NativeLabel.Bordered = false;
            // Right alignment lines labels of different lengths up against the control to their
            // right.
            this.NativeLabel.Alignment = NSTextAlignment.Right;
            this.NativeLabel.TranslatesAutoresizingMaskIntoConstraints = false;

            // With Height 17 the minimum row height is 25.
            TopPadding = 8f;
            RightPadding = 8f;
        }
    }

    /// <summary>
    /// Editable text field whose NSNumberFormatter holds the bounds minValue to maxValue, 0 to 100
    /// by default; the width is always fixed.
    /// </summary>
    public class UINumFieldCell : UIControlCell {
        public UINumFieldCell (float width, int minValue = 0, int maxValue = 100) : base (width)
        {
            this.NativeTextField = new NSTextField {
                Formatter = new NSNumberFormatter {
                    Maximum = maxValue,
                    Minimum = minValue
                },
                Editable = true,
                Selectable = true,
                DrawsBackground = true,
                Bordered = true,
                Bezeled = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // With Height 22 the minimum row height is 27.
            TopPadding = 5f;
            RightPadding = 8f;
        }

        public override float Height => 22f;

        public override NSControl NativeControl {
            get { return NativeTextField; }
        }

        public NSTextField NativeTextField {
            get;
            private set;
        }

        public override NSView NativeView {
            get { return NativeTextField; }
        }
    }

    /// <summary>
    /// Stepper with a fixed width of 13 and the given range; the value and increment are not set
    /// here.
    /// </summary>
    public class UIStepperCell : UIControlCell {
        public UIStepperCell (double minValue = 0, double maxValue = 100) : base (13f)
        {
            this.NativeStepper = new NSStepper {
                TranslatesAutoresizingMaskIntoConstraints = false,
                MaxValue = maxValue,
                MinValue = minValue
            };

            // With Height 22 the minimum row height is 27.
            TopPadding = 5f;
            RightPadding = 8f;
        }

        public override float Height => 22f;

        public override NSControl NativeControl {
            get { return NativeStepper; }
        }

        public NSStepper NativeStepper {
            get;
            private set;
        }

        public override NSView NativeView {
            get { return NativeStepper; }
        }
    }

    /// <summary>
    /// Editable text field cell; the four constructors combine optional starting text with an
    /// optional fixed width.
    /// </summary>
    public class UITextFieldCell : UIControlCell {
        public UITextFieldCell (string text)
        {
            Initialize (text);
        }

        public UITextFieldCell (string text, float width) : base (width)
        {
            Initialize (text);
        }

        public UITextFieldCell ()
        {
            Initialize ();
        }

        public UITextFieldCell (float width) : base (width)
        {
            Initialize ();
        }

        public override float Height => 22f;

        public override NSControl NativeControl {
            get { return NativeTextField; }
        }

        public NSTextField NativeTextField {
            get;
            private set;
        }

        public override NSView NativeView {
            get { return NativeTextField; }
        }

        /// <summary>
        /// Null or omitted text leaves the field empty; text too long for the field is truncated at
        /// the tail.
        /// </summary>
        private void Initialize (string text = null)
        {
            this.NativeTextField = new NSTextField {
                StringValue = text ?? string.Empty,
                Editable = true,
                Selectable = true,
                DrawsBackground = true,
                Bordered = true,
                Bezeled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                LineBreakMode = NSLineBreakMode.TruncatingTail
            };

            // With Height 22 the minimum row height is 27.
            TopPadding = 5f;
            RightPadding = 8f;
        }
    }

    /// <summary>
    /// Base of all cells: the parameterless constructor makes the cell flexible with Width 0, the
    /// width constructor fixes Width and leaves Flexible false; subclasses supply NativeView and
    /// Height.
    /// </summary>
    public abstract class UICell {
        public UICell ()
        {
            this.Flexible = true;
        }

        public UICell (float width)
        {
            this.Width = width;
        }

        /// <summary>
        /// Only the constructors and subclasses change this, as the fit-to-content methods do.
        /// </summary>
        public bool Flexible {
            get;
            protected set;
        }

        public float LeftPadding {
            get;
            set;
        }

        public float RightPadding {
            get;
            set;
        }

        public float TopPadding {
            get;
            set;
        }

        public abstract float Height {
            get;
        }

        public abstract NSView NativeView {
            get;
        }

        /// <summary>
        /// Maps straight onto NativeView.Hidden, so it needs NativeView to exist already.
        /// </summary>
        public bool Visible {
            get { return !NativeView.Hidden; }
            set { NativeView.Hidden = !value; }
        }

        public float Width {
            get;
            set;
        }

        /// <summary>
        /// Clears only the constraints held by the native view itself; constraints added to its
        /// superview that refer to it stay.
        /// </summary>
        public virtual void Reinitialize ()
        {
            NativeView.RemoveConstraints (NativeView.Constraints);
        }

        /// <summary>
        /// The height a row needs to show the whole cell: its top padding plus its height.
        /// </summary>
        public float GetMinimumRowHeight ()
        {
            // For example, a check box gives 3 + 14 = 17 and a text field 5 + 22 = 27.
            return TopPadding + Height;
        }
    }

    /// <summary>
    /// Adds Enabled for cells backed by an NSControl; in every subclass here NativeControl and
    /// NativeView return the same object.
    /// </summary>
    public abstract class UIControlCell : UICell {
        public UIControlCell ()
        {
        }

        public UIControlCell (float width) : base (width)
        {
        }

        public bool Enabled {
            get { return NativeControl.Enabled; }
            set { NativeControl.Enabled = value; }
        }

        public abstract NSControl NativeControl {
            get;
        }
    }

    /// <summary>
    /// A grid section: an NSBox when built with a title, else a plain NSView, holding rows stacked
    /// from the bottom up.
    /// </summary>
    public class UIBox {
        /// <summary>
        /// Row height used by CreateCheckboxRow.
        /// </summary>
        private const float CHECKBOX_ROW_HEIGHT = 20f;
        /// <summary>
        /// Inset of each row from the box's left and right in Load, counted twice in
        /// GetMinimumWidth.
        /// </summary>
        private const float HORIZONTAL_PADDING = 20f;
        /// <summary>
        /// Row height for CreateStandardRow and the default for CreateRow.
        /// </summary>
        private const float STANDARD_ROW_HEIGHT = 32f;
        /// <summary>
        /// Extra height GetHeight adds when the box has a non-empty title.
        /// </summary>
        private const float TITLE_HEIGHT = 10f;
        /// <summary>
        /// Gap below the bottom row in Load, counted twice in GetHeight.
        /// </summary>
        private const float VERTICAL_PADDING = 15f;

        /// <summary>
        /// Set by UIGrid.GetView; null until then.
        /// </summary>
        private NSLayoutConstraint bottomConstraint;
        /// <summary>
        /// The constant the bottom constraint had when assigned, restored when a hidden box is
        /// shown again.
        /// </summary>
        private float bottomPadding;
        private readonly List<UIRow> rows = new List<UIRow>();

        public UIBox()
        {
            NativeBox = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
        }

        /// <summary>
        /// A null title becomes empty, but the box is still an NSBox.
        /// </summary>
        public UIBox(string title)
        {
            NativeBox = new NSBox
            {
                Title = title ?? string.Empty,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
        }

        /// <summary>
        /// An NSBox with an empty title counts as not bordered, so GetView and GetMinimumSize give
        /// it no PADDING.
        /// </summary>
        public bool Bordered => !string.IsNullOrEmpty(Title);

        public NSView NativeBox
        {
            get;
            private set;
        }

        /// <summary>
        /// Null for a plain NSView box, which then adds no TITLE_HEIGHT.
        /// </summary>
        public string Title => (NativeBox as NSBox)?.Title;

        public bool Visible {
            get {
                return !NativeBox.Hidden;
            }
            // Hidden is set first because every later step reads Visible.
            set {
                NativeBox.Hidden = !value;

                // Hiding closes the gap under the box to 0; showing restores the saved constant,
                // for example -8 for a box above another box.
                if (this.BottomConstraint != null)
                    this.BottomConstraint.Constant = Visible ? bottomPadding : 0;

                // Before Load there is no height constraint and this does nothing.
                AdjustHeight ();

                var nsBox = NativeBox as NSBox;
                // A plain NSView box has no title or border to change.
                if (nsBox != null) {
                    // Dropping the title, vertical margins and border keeps a hidden NSBox from
                    // reserving space.
                    nsBox.TitlePosition = Visible ? NSTitlePosition.AtTop : NSTitlePosition.NoTitle;
                    nsBox.ContentViewMargins = new CGSize (5, Visible ? 5 : 0);
                    nsBox.BorderWidth = Visible ? 1 : 0;
                }
            }
        }

        internal NSLayoutConstraint BottomConstraint {
            get {
                return bottomConstraint;
            }
            // Assigned after Load; a box already hidden then gets a zero gap at once, while its
            // original constant is kept for later.
            set {
                bottomConstraint = value;
                bottomPadding = (bottomConstraint != null) ? (float) bottomConstraint.Constant : 0f;

                if (!Visible && bottomConstraint != null)
                    bottomConstraint.Constant = 0;
            }
        }

        /// <summary>
        /// Created by Load and updated by AdjustHeight; null before the first Load.
        /// </summary>
        internal NSLayoutConstraint HeightConstraint
        {
            get;
            set;
        }

        /// <summary>
        /// Row of height 20 for check boxes, registered like any other row.
        /// </summary>
        public UIRow CreateCheckboxRow(params UICell[] cells)
        {
            var row = new UIRow (CHECKBOX_ROW_HEIGHT);
            return this.AddRow (row, cells);
        }

        /// <summary>
        /// cells may be null or empty; the row is then registered empty.
        /// </summary>
        public UIRow CreateRow(float height = STANDARD_ROW_HEIGHT, params UICell[] cells)
        {
            // Because cells follows an optional parameter, passing cells requires giving the
            // height first.
            var row = new UIRow (height);
            return AddRow (row, cells);
        }

        public UIRow CreateStandardRow(params UICell[] cells)
        {
            var row = new UIRow (STANDARD_ROW_HEIGHT);
            return this.AddRow (row, cells);
        }

        /// <summary>
        /// For example, rows with minimum widths 180 and 240 give 240 + 40 = 280; a box with no
        /// rows gives 40.
        /// </summary>
        internal float GetMinimumWidth()
        {
            var maxWidth = 0f;

            foreach (var row in rows) {
                var rowWidth = row.GetMinimumWidth ();
                if (maxWidth < rowWidth)
                    maxWidth = rowWidth;
            }

            return maxWidth + 2 * HORIZONTAL_PADDING;
        }

        internal NSView Load()
        {
            var box = NativeBox;
            // Removes constraints from an earlier Load so repeated loads do not stack duplicates.
            box.RemoveConstraints (box.Constraints);

            // A box hidden at load time starts at height 0.
            this.HeightConstraint = NSLayoutConstraint.Create (
                box,
                NSLayoutAttribute.Height,
                NSLayoutRelation.Equal,
                1,
                Visible ? GetHeight () : 0);

            var idealWidth = this.GetMinimumWidth();
            // The width may grow but never below the widest row plus both insets.
            box.AddConstraints (
                NSLayoutConstraint.Create(
                    box,
                    NSLayoutAttribute.Width,
                    NSLayoutRelation.GreaterThanOrEqual,
                    1,
                    idealWidth),
                this.HeightConstraint);

            // Loop state: the view and edge the next row is pinned to, and the gap under it.
            var previousView = box;
            var visualAttribute = NSLayoutAttribute.Bottom;
            var verticalPadding = VERTICAL_PADDING;
            // Rows go from last to first, so each row is pinned above the one loaded before it.
            for (int i = this.rows.Count - 1; i >= 0; i--) {
                var row = this.rows [i];

                var rowView = row.Load ();
                box.AddSubview (rowView);
                // The last row sits 15 above the box bottom; every earlier row's bottom meets the
                // top of the row below it with no gap. Nothing here pins the first row's top; the
                // height constraint decides the room above it.
                row.BottomConstraint = NSLayoutConstraint.Create (rowView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, previousView, visualAttribute, 1, -verticalPadding);
                box.AddConstraints (
                    row.BottomConstraint,
                    NSLayoutConstraint.Create (rowView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, box, NSLayoutAttribute.Left, 1, HORIZONTAL_PADDING),
                    NSLayoutConstraint.Create (rowView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, box, NSLayoutAttribute.Right, 1, -HORIZONTAL_PADDING));

                previousView = rowView;
                visualAttribute = NSLayoutAttribute.Top;
                verticalPadding = 0;
            }

            return box;
        }

        private UIRow AddRow(UIRow row, UICell[] cells)
        {
            // Subscribed before any cells are added, so every row, empty or not, updates the box
            // height.
            row.VisibilityChanged += RowVisibilityChanged;

            this.rows.Add (row);

            // Null or empty cells leave the row registered with no cells.
            if (cells == null || cells.Length == 0) {
                return row;
            }

            row.AddCells (cells);
            return row;
        }

        /// <summary>
        /// Skips the update before Load, when HeightConstraint is still null.
        /// </summary>
        private void AdjustHeight()
        {
            if (this.HeightConstraint != null)
                this.HeightConstraint.Constant = Visible ? GetHeight () : 0;
        }

        internal float GetHeight()
        {
            // For example, two visible 32-high rows, one hidden row and the title "Options" give
            // 30 + 64 + 10 = 104.
            var height = VERTICAL_PADDING * 2 + this.rows.Sum(row => row.Visible ? row.Height : 0);
            if (!string.IsNullOrEmpty(this.Title))
                height += TITLE_HEIGHT;

            return height;
        }

        /// <summary>
        /// Runs for any row of this box whose visibility changes.
        /// </summary>
        private void RowVisibilityChanged(object sender, EventArgs args)
        {
            AdjustHeight ();
        }
    }

    /// <summary>
    /// Top-level container: its boxes, in creation order, become a vertical stack inside a scroll
    /// view.
    /// </summary>
    public class UIGrid : BaseUIContainer {
        /// <summary>
        /// Gap around bordered boxes: left, right, above the top box and below the bottom box.
        /// </summary>
        private const float PADDING = 20f;
        /// <summary>
        /// Gap between neighbouring boxes.
        /// </summary>
        private const float SPACING = 8f;

        /// <summary>
        /// Shown in the scroll view's description and ToString.
        /// </summary>
        private readonly string identifier;
        private readonly List<UIBox> boxes = new List<UIBox>();

        public UIGrid(string identifier)
        {
            this.identifier = identifier;
        }

        public UIBox CreateBox(string title = null)
        {
            // A null title gives a plain NSView box; any other title, even empty, gives an NSBox.
            var box = title == null ? new UIBox() : new UIBox(title);
            this.boxes.Add(box);
            return box;
        }

        /// <summary>A bordered box has an empty title; an unbordered one is a plain NSView box.</summary>
        public UIBox CreateBox(bool bordered) => this.CreateBox(bordered ? string.Empty : null);

        /// <summary>
        /// Pins a new scroll view to the parent's left and right, its top under topView or else the
        /// parent's top, its bottom above bottomView or else the parent's bottom.
        /// </summary>
        public override NSScrollView EmbedUnder(NSView parentView, NSView topView = null, NSView bottomView = null)
        {
            // Each call builds a new scroll view and reloads every box.
            var view = this.GetView();
            // The view must be in the parent before constraints relating them are added.
            parentView.AddSubview(view);

            var topAttribute = topView != null
                ? NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topView, NSLayoutAttribute.Bottom, 1, 0)
                : NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Top, 1, 0);

            var bottomAttribute = bottomView != null
                ? NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomView, NSLayoutAttribute.Top, 1, 0)
                : NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Bottom, 1, 0);

            parentView.AddConstraints(
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Left, 1, 0),
                topAttribute,
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Right, 1, 0),
                bottomAttribute);

            return view;
        }

        public NSScrollView GetView()
        {
            // The custom subclasses supply the identifier description and the origin clamping
            // below.
            var scrollView = new ScrollView
            {
                BorderType = NSBorderType.NoBorder,
                HasVerticalScroller = true,
                HasHorizontalScroller = true,
                DrawsBackground = false,
                AutohidesScrollers = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                ContentView = new ClipView(),
                IdentifierLabel = identifier
            };

            // Document view holding the boxes; its height comes only from the box stack.
            var contentView = new NSView {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            scrollView.DocumentView = contentView;

            // Priority 750 is below required, so the minimum-width constraint wins when the
            // visible area is narrower and the horizontal scroller appears.
            var rightConstraint = NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Right, 1, 0);
            rightConstraint.Priority = 750;
            scrollView.ContentView.AddConstraints(
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scrollView.ContentView, NSLayoutAttribute.Top, 1, 0),
                    rightConstraint
                    );

            // Widest box's minimum, which already includes each box's own row insets.
            var idealWidth = GetMinimumWidth ();
            contentView.AddConstraint (NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, idealWidth));

            UIBox previousBox = null;
            var previousView = contentView;
            var visualAttribute = NSLayoutAttribute.Bottom;
            // Boxes go from last to first, so each is pinned above the one loaded before it.
            for (var i = this.boxes.Count - 1; i >= 0; i--) {
                var box = this.boxes[i];
                // The last box gets 20 below it if bordered, else 0; every other box gets SPACING,
                // 8, above the box below it.
                var verticalPadding = i == this.boxes.Count - 1 ? box.Bordered ? PADDING : 0 : SPACING;

                var boxView = box.Load ();
                contentView.AddSubview (boxView);

                // Kept on the box so its Visible setter can close this gap.
                box.BottomConstraint = NSLayoutConstraint.Create (boxView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, previousView, visualAttribute, 1, -verticalPadding);
                contentView.AddConstraints (
                    box.BottomConstraint,
                    NSLayoutConstraint.Create (boxView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, box.Bordered ? PADDING : 0),
                    NSLayoutConstraint.Create (boxView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, box.Bordered ? -20 : 0));

                previousBox = box;
                previousView = boxView;
                visualAttribute = NSLayoutAttribute.Top;
            }

            // previousView is now the first box; pinning its top gives the document view a height.
            // The check fails only when there are no boxes.
            if (previousView != contentView && previousBox != null)
                contentView.AddConstraint (NSLayoutConstraint.Create (previousView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Top, 1, previousBox.Bordered ? PADDING : 0));

            return scrollView;
        }

        /// <summary>
        /// The size GetView lays the boxes out in: the widest box, with the PADDING on each side of
        /// a bordered box unless excludeWidthPadding; the heights of the visible boxes (all boxes with
        /// includeHeightOfHidden), SPACING between them, and PADDING above the top and below the
        /// bottom box when those are bordered.
        /// </summary>
        public override CGSize GetMinimumSize(bool excludeWidthPadding = false, bool includeHeightOfHidden = false)
        {
            // For example, two visible bordered boxes 104 and 62 high with minimum widths 200 and
            // 300 give width 340 and height (104 + 8 + 20) + (62 + 20) = 214.
            var width = 0f;
            var height = 0f;
            for (var i = 0; i < this.boxes.Count; i++) {
                var box = this.boxes[i];
                // A skipped last box also skips its bottom padding.
                if (!box.Visible && !includeHeightOfHidden)
                    continue;

                var boxWidth = box.GetMinimumWidth () + (excludeWidthPadding || !box.Bordered ? 0 : 2 * PADDING);
                if (width < boxWidth)
                    width = boxWidth;

                height += box.GetHeight () + (i == this.boxes.Count - 1 ? box.Bordered ? PADDING : 0 : SPACING);
                if (i == 0 && box.Bordered)
                    height += PADDING;
            }

            return new CGSize (width, height);
        }

        /// <summary>
        /// Used for the document view's width minimum; no PADDING is added here.
        /// </summary>
        private float GetMinimumWidth()
        {
            var maxWidth = 0f;

            foreach (var box in this.boxes) {
                var boxWidth = box.GetMinimumWidth ();
                if (maxWidth < boxWidth)
                    maxWidth = boxWidth;
            }

            return maxWidth;
        }

        /// <summary>
        /// Clip view that draws no background and keeps a small document from being scrolled.
        /// </summary>
        private class ClipView : NSClipView {
            public ClipView()
            {
                DrawsBackground = false;
            }

            /// <summary>
            /// Along each axis where the visible area is at least as large as the document, the
            /// origin is reset to 0, so that axis cannot scroll.
            /// </summary>
            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                var rect = base.ConstrainBoundsRect(proposedBounds);

                if (this.DocumentView == null)
                {
                    return rect;
                }

                var documentFrame = this.DocumentView.Frame;
                if (proposedBounds.Width >= documentFrame.Width)
                {
                    rect.X = 0;
                }
                if (proposedBounds.Height >= documentFrame.Height)
                {
                    rect.Y = 0;
                }
                return rect;
            }
        }

        /// <summary>
        /// Scroll view whose description names the grid's identifier; its constructors pass through
        /// to the base ones.
        /// </summary>
        private class ScrollView : NSScrollView {
            public ScrollView()
            {
            }

            public ScrollView(NSCoder coder) : base(coder)
            {
            }

            public ScrollView(CGRect frameRect) : base(frameRect)
            {
            }

            protected ScrollView(NSObjectFlag t) : base(t)
            {
            }

            protected internal ScrollView(IntPtr handle) : base(handle)
            {
            }

            /// <summary>
            /// With IdentifierLabel "settings" this yields "&lt;UIGrid: settings&gt;"; an empty
            /// label keeps the base text.
            /// </summary>
            public override string Description => string.IsNullOrEmpty(this.IdentifierLabel) ? base.Description : $"<UIGrid: {this.IdentifierLabel}>";

            public string IdentifierLabel {
                get;
                set;
            }

            public override string ToString()
            {
                return string.IsNullOrEmpty(this.IdentifierLabel) ? base.ToString() : $"<UIGrid: {this.IdentifierLabel}>";
            }
        }
    }
}
