/*
 * Wraps an NSButton in a button cell, so a tab bar item can be handled as a cell while its icon,
 * state, tag, tooltip and key modifiers live on the button. Each of these properties reads and
 * writes the button directly. The constructor builds a borderless toggle button with a custom
 * cell. It uses the icon as the normal image and the image named after the icon plus "-white" as
 * the alternate, so the selected state shows the alternate image.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Controls
{
    public class RDMTabBarItem : NSButtonCell
    {
        #region Variables
        private readonly NSButton button;

        #endregion

        #region Properties
        public override string Description
        {
            get
            {
                // Combines the button's tag with the cell's own Title; for example, tag 3 and
                // title "Home" give "[3:Home]".
                return String.Format("[{0}:{1}]", Tag, Title);
            }
        }

        /// <summary>
        /// The button that shows this item in the tab bar.
        /// </summary>
        public NSButton Item => button;

        public NSImage Icon
        {
            get
            {
                return button.Image;
            }
            set
            {
                button.Image = value;
            }
        }

        public NSEventModifierMask KeyEquivalentModifierMask
        {
            get
            {
                return button.KeyEquivalentModifierMask;
            }
            set
            {
                button.KeyEquivalentModifierMask = value;
            }
        }

        public NSCellStateValue State
        {
            get
            {
                return button.State;
            }
            set
            {
                button.State = value;
            }
        }

        public nint Tag
        {
            get
            {
                return button.Tag;
            }
            set
            {
                button.Tag = value;
            }
        }

        public string ToolTip
        {
            get
            {
                return button.ToolTip;
            }
            set
            {
                button.ToolTip = value;
            }
        }

        internal NSButton Button
        {
            get
            {
                return button;
            }
        }

        #endregion

        #region Constructor
        public RDMTabBarItem(NSImage iconImage) : this(iconImage, null)
        {

        }

        public RDMTabBarItem(NSImage iconImage, int? tag)
        {
            button = new NSButton(ObjectHelper.NSZeroRect) { Cell = new RDMTabBarButtonCell() };
            button.Image = iconImage;
            button.Enabled = true;
            // iconImage must be non-null and named. If no "-white" image exists, ImageNamed
            // returns null and there is no alternate image.
            button.AlternateImage = NSImage.ImageNamed(iconImage.Name + "-white");
            button.SetButtonType(NSButtonType.Toggle);
            button.SelectedCell.Bordered = false;
            // A zero mask turns off press highlighting for the cell.
            button.Cell.HighlightsBy = 0;

            // Without a tag, the button keeps its default tag.
            if (tag != null)
            {
                button.Tag = tag.GetValueOrDefault();
            }
        }
        #endregion
    }
}
