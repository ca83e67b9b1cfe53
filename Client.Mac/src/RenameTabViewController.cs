/*
 * Provides an inline rename field hosted in an `NSPopover`. `LoadView` builds the view and text
 * field in code and binds the field continuously to `Name`. Each change resizes the view or the
 * popover to fit the text. The text field delegate closes the popover on Escape or Return, and
 * only Return clears `Canceled`.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class RenameTabViewController : BaseViewController
    {
        #region Constants

        /// <summary>
        /// Smallest width, in points, of the view and popover, even for short or empty names.
        /// </summary>
        const float minWidth = 150;

        #endregion

        #region Fields

        readonly string initialName;
        readonly NSPopover popover;
        NSTextField textField;
        string name;
        /// <summary>
        /// Starts true so that any close other than pressing Return, including Escape or clicking
        /// outside, counts as a cancel.
        /// </summary>
        bool canceled = true;

        #endregion

        #region Constructors

        /// <summary>
        /// No nib is given; the view is created by `LoadView`.
        /// </summary>
        public RenameTabViewController(NSPopover popover, string name = "")
        {
            this.popover = popover;
            this.initialName = name;
        }

        public RenameTabViewController(IntPtr handle) : base(handle)
        {

        }

        public RenameTabViewController(NSCoder coder) : base(coder)
        {

        }

        #endregion

        #region Properties

        public bool Canceled => canceled;

        [Export("name")]
        public string Name
        {
            get { return name; }
            set
            {
                this.WillChangeValue("name");
                name = value;

                // For example, a name measuring 200 points gives 215. One measuring 100 gives 115,
                // which is under 150, so the width stays at 150.
                nfloat viewWidth = minWidth;

                if (!string.IsNullOrEmpty(name))
                {
                    CGSize size = new NSString(name).StringSize(NSDictionary.FromObjectAndKey(NSFont.SystemFontOfSize(NSFont.SystemFontSize), AppkitConstants.NSFontAttributeName));
                    if (size.Width + 15 > minWidth)
                    {
                        viewWidth = size.Width + 15;
                    }
                }

                // Relies on `LoadView` having created `textField`. The size is changed only when
                // the width actually differs.
                if (textField.Frame.Width != viewWidth)
                {
                    CGSize newSize = new CGSize(viewWidth, View.Frame.Size.Height);
                    // Once shown inside the popover, the popover's content size drives the view's
                    // size. Before that, the frame is set directly.
                    if (this.View.Superview != null)
                    {
                        popover.ContentSize = newSize;
                    }
                    else
                    {
                        this.View.SetFrameSize(newSize);
                    }
                }

                this.DidChangeValue("name");
            }
        } 

        #endregion

        public override void LoadView()
        {
            this.View = new BaseView(new CGRect(0, 0, minWidth, 22));
            // Flexible margins and size let the view follow the popover's content size.
            this.View.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.HeightSizable;

            textField = new NSTextField(View.Frame);
            textField.Delegate = new TextFieldDelegate(this);
            textField.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.HeightSizable;
            textField.Alignment = NSTextAlignment.Center;
            textField.FocusRingType = NSFocusRingType.None;
            textField.Cell.LineBreakMode = NSLineBreakMode.CharWrapping;
            this.View.AddSubview(textField);

            // Continuous updates run the `Name` setter on every keystroke, so the width tracks the
            // text as it is typed.
            textField.Bind("value", this, "name", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // A null initial name becomes empty, which also sizes the view to the minimum width.
            Name = StringUtils.NullToEmpty(initialName);
        }

        private class TextFieldDelegate : NSTextFieldDelegate
        {
            readonly RenameTabViewController parent;

            public TextFieldDelegate(RenameTabViewController parent)
            {
                this.parent = parent;
            }

            public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
            {
                // Escape closes the popover and leaves `canceled` true.
                if (commandSelector.Name == "cancelOperation:")
                {
                    parent.popover.Close();
                    return true;
                }

                if (commandSelector.Name == "insertNewline:")
                {
                    // Set before closing so that code reacting to the close already sees the
                    // rename as accepted.
                    parent.canceled = false;

                    parent.popover.Close();
                    return true;
                }

                // Returning false lets the text field handle every other command normally.
                return false;
            }
        }
    }
}
