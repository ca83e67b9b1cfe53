/*
 * Displays fixed, read-only text that wraps onto several lines inside a cell whose height the
 * caller gives. Both constructors funnel into Initialize, which records the height, sets the
 * padding and builds a borderless, backgroundless text field.
 */
using AppKit;
using CoreGraphics;

namespace Daldevel.UIGrid
{
    public class UIMultiLineLabelCell : UICell
    {
        //======================================================================
        #region Variables

        private float height;
        #endregion
        //======================================================================
        #region Constructors

        public UIMultiLineLabelCell(string text, float height)
        {
            this.Initialize(text, height);
        }
        public UIMultiLineLabelCell(string text, float width, float height)
            : base(width)
        {
            this.Initialize(text, height);
        }
        #endregion
        //======================================================================
        #region Properties

        public override float Height
        {
            get
            {
                return this.height;
            }
        }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initialize(string text, float height)
        {
            // The height comes from the caller, not from measuring the text.
            this.height = height;
            this.TopPadding = 8;
            this.RightPadding = 8;

            this.NativeLabel = new NSTextField();
            this.NativeLabel.StringValue = text;


            // Not editable or selectable, with no background or border, so the field reads as
            // plain label text.
            this.NativeLabel.Editable = false;
            this.NativeLabel.Selectable = false;
            this.NativeLabel.DrawsBackground = false;
            this.NativeLabel.Bordered = false;
            this.NativeLabel.Alignment = NSTextAlignment.Left;
            this.NativeLabel.TranslatesAutoresizingMaskIntoConstraints = false;
            // Multi-line mode plus word wrapping lets long text break at word boundaries within
            // the field's width.
            this.NativeLabel.UsesSingleLineMode = false;
            this.NativeLabel.LineBreakMode = NSLineBreakMode.ByWordWrapping;
            // Turning off the content-size constraints keeps the field's intrinsic text size from
            // fixing its width or height, leaving its size to outside constraints.
            this.NativeLabel.HorizontalContentSizeConstraintActive = false;
            this.NativeLabel.VerticalContentSizeConstraintActive = false;
        }
        #endregion
        //======================================================================
        #region NativeElements

        public NSTextField NativeLabel { get; private set; }
        public override NSView NativeView { get { return this.NativeLabel; } }
        #endregion
    }
}
