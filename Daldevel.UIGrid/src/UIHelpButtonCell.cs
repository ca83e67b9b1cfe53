/*
 * Builds a square help-style NSButton cell, optionally with a tooltip, and lets callers subscribe
 * to its click through an Activated event that forwards straight to the native button. Both
 * constructors pass the same size to the base cell as width and report it as height, then create
 * the button in Initialize before returning.
 */
using AppKit;
using System;

namespace Daldevel.UIGrid
{
    public class UIHelpButtonCell : UIControlCell
    {
        #region Constants
        /// <summary>
        /// Used as both width and height, so the cell is always 25 by 25 before padding.
        /// </summary>
        private const float BUTTON_SIZE = 25;
        #endregion

        #region Constructors
        public UIHelpButtonCell() : base(BUTTON_SIZE)
        {
            this.Initialize();
        }
        public UIHelpButtonCell(string tooltip)
            : base(BUTTON_SIZE)
        {
            this.Initialize(tooltip);
        }
        #endregion
        #region Properties
        public override float Height
        {
            get
            {
                return UIHelpButtonCell.BUTTON_SIZE;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Handlers are attached to the native button rather than stored here, so the button must
        /// already exist; both constructors create it before returning.
        /// </summary>
        public event EventHandler Activated
        {
            add
            {
                this.NativeButton.Activated += value;
            }
            remove
            {
                this.NativeButton.Activated -= value;
            }
        }
        #endregion

        #region Private Methods
        private void Initialize(string tooltip = null)
        {
            this.NativeButton = new NSButton
            {
                BezelStyle = NSBezelStyle.HelpButton,
                Bordered = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            if (!String.IsNullOrEmpty(tooltip))
            {
                this.NativeButton.ToolTip = tooltip;
            }

            // Cleared so no text is drawn over the help bezel.
            this.NativeButton.Title = string.Empty;

            this.NativeButton.SetButtonType(NSButtonType.MomentaryPushIn);

            this.TopPadding = 6;
            this.RightPadding = 8;
        }
        #endregion

        #region Native UI Elements

        public NSButton NativeButton { get; private set; }

        public override NSControl NativeControl
        {
            get
            {
                return this.NativeButton;
            }
        }
        public override NSView NativeView { get { return this.NativeButton; } }

        #endregion
    }
}
