/*
 * Provides a bordered, scrollable, plain NSTextView in a cell of caller-given height, with word
 * wrapping off by default. Initialize takes the scroll view and its document text view from
 * AppKit's factory method. When wrapping is disabled, it lets text lines grow horizontally without
 * limit so the horizontal scroller can show.
 */
using AppKit;
using CoreGraphics;


namespace Daldevel.UIGrid
{
    public class UITextViewCell : UICell
    {
        //======================================================================
        #region Variables

        private float height;
        #endregion
        //======================================================================
        #region Constructors

        public UITextViewCell(float height, bool disableWordWrap = true)
        {
            this.Initialize(height, disableWordWrap);
        }
        /// <summary>
        /// Note the order: height comes before width here.
        /// </summary>
        public UITextViewCell(float height, float width, bool disableWordWrap = true)
            : base(width)
        {
            this.Initialize(height, disableWordWrap);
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

        private void Initialize(float height, bool disableWordWrap)
        {
            this.height = height;

            this.NativeScrollView = NSTextView.CreateScrollableTextView();
            this.NativeScrollView.BorderType = NSBorderType.BezelBorder;
            // Autohiding keeps the horizontal scroller out of sight unless the content is wider
            // than the view, as happens when wrapping is off.
            this.NativeScrollView.HasHorizontalScroller = true;
            this.NativeScrollView.AutohidesScrollers = true;
            this.NativeScrollView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The factory's document view is the text view; this cast gives direct access to it.
            this.NativeTextView = this.NativeScrollView.DocumentView as NSTextView;

            if (disableWordWrap)
            {
                // An unbounded maximum size, horizontal resizing and a text container that no
                // longer follows the view's width together stop lines from wrapping, so long lines
                // extend right and scroll.
                this.NativeTextView.MaxSize = new CGSize(float.MaxValue, float.MaxValue);
                this.NativeTextView.HorizontallyResizable = true;
                this.NativeTextView.TextContainer.WidthTracksTextView = false;
                this.NativeTextView.TextContainer.ContainerSize = new CGSize(float.MaxValue, float.MaxValue);
            }

            this.TopPadding = 5;
            this.RightPadding = 8;
        }
        #endregion
        //======================================================================
        #region NativeElements

        public NSScrollView NativeScrollView { get; private set; }
        public NSTextView NativeTextView { get; private set; }
        public override NSView NativeView { get { return this.NativeScrollView; } }
        #endregion
    }
}
