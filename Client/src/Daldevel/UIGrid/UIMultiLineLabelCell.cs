/*
 * Grid label cell whose height is fixed by the caller and whose native label wraps text over
 * several lines instead of staying on one line.
 */
using Daldevel.UIGrid;
using AppKit;

namespace Daldevel.UIGrid
{
    public class UIMultiLineLabelCell : UILabelCell
    {
        /// <summary>
        /// InitializeFromInterface runs after the base constructor, so NativeLabel must already
        /// exist by then.
        /// </summary>
        public UIMultiLineLabelCell(string text, float height, bool withColon = true) : base(text, withColon)
        {
            CustomHeight = height;
            InitializeFromInterface();
        }

        public UIMultiLineLabelCell(string text, float width, float height, bool withColon = true) : base(text, width, withColon)
        {
            CustomHeight = height;
            InitializeFromInterface();
        }

        /// <summary>
        /// Returns the stored height rather than a measured one: a cell built with 60 is 60 tall,
        /// whatever the length of its text.
        /// </summary>
        public override float Height
        {
            get
            {
                return this.CustomHeight;
            }
        }

        private float CustomHeight { get; set; }

        /// <summary>
        /// Multi-line mode and character wrapping are set on both the cell and the label.
        /// CharWrapping breaks at any character, not only between words.
        /// </summary>
        private void InitializeFromInterface()
        {
            this.NativeLabel.Cell.Wraps = true;
            this.NativeLabel.Cell.Bordered = false;
            this.NativeLabel.Cell.Wraps = true;
            this.NativeLabel.Cell.Editable = false;
            this.NativeLabel.Cell.UsesSingleLineMode = false;
            this.NativeLabel.Cell.LineBreakMode = NSLineBreakMode.CharWrapping;

            this.NativeLabel.UsesSingleLineMode = false;
            this.NativeLabel.LineBreakMode = NSLineBreakMode.CharWrapping;
        }
    }
}
