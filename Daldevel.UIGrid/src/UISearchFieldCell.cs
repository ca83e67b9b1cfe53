/*
 * Wraps an editable, bordered NSSearchField in a grid cell of fixed 22-point height, optionally
 * with placeholder text and a width passed to the base cell. Every constructor calls Initialize
 * once, so NativeSearchField is set before any caller can read it.
 */
using AppKit;

namespace Daldevel.UIGrid
{
    public class UISearchFieldCell : UICell
    {
        //======================================================================
        #region Constructors

        public UISearchFieldCell()
        {
            this.Initialize();
        }
        public UISearchFieldCell(string text)
        {
            this.Initialize(text);
        }
        public UISearchFieldCell(float width)
            : base(width)
        {
            this.Initialize();
        }
        public UISearchFieldCell(string text, float width)
            : base(width)
        {
            this.Initialize(text);
        }
        #endregion
        //======================================================================
        #region Properties

        public override float Height { get { return 22; } }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initialize(string text = null)
        {
            this.NativeSearchField = new NSSearchField();
            // The constructor text becomes placeholder text, not the field's value; null gives an
            // empty placeholder.
            this.NativeSearchField.PlaceholderString = text ?? string.Empty;
            this.NativeSearchField.Editable = true;
            this.NativeSearchField.Selectable = true;
            this.NativeSearchField.DrawsBackground = true;
            this.NativeSearchField.Bordered = true;
            this.NativeSearchField.Bezeled = true;
            this.NativeSearchField.TranslatesAutoresizingMaskIntoConstraints = false;
            // Text longer than the field is cut off at the end rather than wrapping.
            this.NativeSearchField.LineBreakMode = NSLineBreakMode.TruncatingTail;

            this.TopPadding = 5;
            this.RightPadding = 8;
        }
        #endregion
        //======================================================================
        #region NativeElements

        public NSSearchField NativeSearchField { get; private set; }
        public override NSView NativeView { get { return this.NativeSearchField; } }
        #endregion
    }
}
