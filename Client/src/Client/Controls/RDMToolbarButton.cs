/*
 * Toolbar button drawn by RDMToolbarButtonCell that listens on the default notification center, so
 * toolbar-wide notifications can enable, disable or redraw it. InitializeCommon installs the
 * custom cell first, then sets layout, a styled empty title and four observers, which Dispose
 * removes again. Setting ImageTemplate picks one of AppKit's named template images, and setting
 * Title rebuilds the attributed title.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Controls
{
    public class RDMToolbarButton : NSButton
    {
        /// <summary>
        /// Starts as Plain, which no switch case maps, so the button keeps whatever Image it
        /// already has.
        /// </summary>
        private RDMToolbarButtonImageTemplate _imageTemplate;

        #region Method

        public RDMToolbarButton() : base()
        {
            InitializeCommon();
        }

        /// <summary>
        /// Exported so the selectors passed to AddObserver in InitializeCommon resolve to these
        /// methods; the enable and disable notifications toggle Enabled.
        /// </summary>
        [Export("enableMe")]
        void EnableMe()
        {
            this.Enabled = true;
        }

        [Export("disableMe")]
        void DisableMe()
        {
            this.Enabled = false;
        }

        /// <summary>
        /// Both resize notifications land here and only mark the button for redraw.
        /// </summary>
        [Export("windowStatusChanged")]
        void WindowStatusChanged()
        {
            this.NeedsDisplay = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Forwarded to the custom cell, whose DrawImage uses it to choose left or right placement;
        /// the cast throws InvalidCastException if Cell is of any other type.
        /// </summary>
        public override NSCellImagePosition ImagePosition
        {
            get
            {
                return ((RDMToolbarButtonCell)Cell).ImagePosition;
            }
            set
            {
                ((RDMToolbarButtonCell)Cell).ImagePosition = value;
            }
        }
        public RDMToolbarButtonImageTemplate ImageTemplate
        {
            get
            {
                return _imageTemplate;
            }
            set
            {
                _imageTemplate = value;

                // Each listed value maps to the matching AppKit template image name; Plain and any
                // value not listed leave Image unchanged, though _imageTemplate still records the
                // value.
                switch (_imageTemplate)
                {
                    case RDMToolbarButtonImageTemplate.Add:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameAddTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.Remove:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameRemoveTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.QuickLook:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameQuickLookTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.Action:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameActionTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.Share:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameShareTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.IconView:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameIconViewTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.ListView:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameListViewTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.LockLocked:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameLockLockedTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.LockUnlocked:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameLockUnlockedTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.GoRight:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameGoRightTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.GoLeft:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameGoLeftTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.StopProgress:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameStopProgressTemplate);
                        break;
                    case RDMToolbarButtonImageTemplate.Refresh:
                        Image = NSImage.ImageNamed(AppkitConstants.NSImageNameRefreshTemplate);
                        break;
                }
            }
        }
        public override string Title
        {
            get
            {
                // Reads the text back from the attributed title built by the setter, or an empty
                // string when there is none.
                return AttributedTitle == null ? string.Empty : AttributedTitle.ToString();
            }

            set
            {
                // base.Title is set first; the attributed title assigned afterwards is what the
                // getter returns and what the cell's DrawImage checks for text.
                base.Title = value;

                NSMutableParagraphStyle style = (NSMutableParagraphStyle)NSParagraphStyle.Default.MutableCopy();
                style.Alignment = NSTextAlignment.Center;
                NSFont font = FontHelper.GetFont("LucidaGrande-Bold", 11f);
                NSColor colour = NSColor.ControlText;
                // White shadow one point off vertically with no blur, drawn under the control-text
                // colour.
                NSShadow shado = new NSShadow
                {
                    ShadowColor = NSColor.White,
                    ShadowOffset = new CGSize(0f, -1f),
                    ShadowBlurRadius = 0
                };
                // Objects and keys pair by position, so shadow, colour, style and font must stay
                // in the same order as their attribute names.
                NSDictionary attributes = NSDictionary.FromObjectsAndKeys(new NSObject[] { shado, colour, style, font },
                    new NSObject[] { AppkitConstants.NSShadowAttributeName, AppkitConstants.NSForegroundColorAttributeName, AppkitConstants.NSParagraphStyleAttributeName, AppkitConstants.NSFontAttributeName });

                NSAttributedString styledTitle = new NSAttributedString(value, attributes);
                AttributedTitle = styledTitle;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Removes each observer registered in InitializeCommon so the notification center
            // keeps no entry for this button after disposal.
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, RDMToolbar.CNSplitViewToolbarItemsEnableNotification, null);
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, RDMToolbar.CNSplitViewToolbarItemsDisableNotification, null);
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, RDMToolbar.CWindowResizeNotification, null);
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, RDMToolbar.CWindowLiveResizeNotification, null);

            base.Dispose(disposing);
        }

        private void InitializeCommon()
        {
            _imageTemplate = RDMToolbarButtonImageTemplate.Plain;

            // Cell is replaced before ImagePosition is set, because that property casts Cell to
            // RDMToolbarButtonCell and would throw on the default cell.
            Cell = new RDMToolbarButtonCell();
            // No autoresizing: the button keeps its frame when the superview resizes.
            AutoresizingMask = 0;
            ImagePosition = NSCellImagePosition.ImageLeft;
            BezelStyle = NSBezelStyle.TexturedRounded;
            SetButtonType(NSButtonType.MomentaryPushIn);
            Bordered = true;
            // Goes through the Title override, so even an empty title gets the attributed styling.
            Title = string.Empty;

            // Observers use the exported selectors with a null object, so notifications with these
            // names from any sender reach the button.
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("enableMe"), new NSString(RDMToolbar.CNSplitViewToolbarItemsEnableNotification), null);
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("disableMe"), new NSString(RDMToolbar.CNSplitViewToolbarItemsDisableNotification), null);
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("windowStatusChanged"), new NSString(RDMToolbar.CWindowResizeNotification), null);
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("windowStatusChanged"), new NSString(RDMToolbar.CWindowLiveResizeNotification), null);
        }
    }
}
