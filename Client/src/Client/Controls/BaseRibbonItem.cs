/*
 * A ribbon item view that exposes its glyphs, enabled flag, state and responding flag as key-value
 * observable properties so other views can bind to them, and that carries a context menu rebuilt
 * from a caller-supplied drop-down provider each time it updates. Every constructor runs Init,
 * which attaches the menu and its nested delegate. The delegate reads DropDownItems on update and
 * resets the item's child buttons when the menu closes. Derived types supply Clone and
 * LoadControl, which RibbonPageGroup calls when it places items.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Controls
{
    public class BaseRibbonItem : NSView
    {
        private string _actionName;
        private NSImage _glyph;
        private bool _isResponding;
        private NSImage _largeGlyph;
        private NSCellStateValue _state;
        private EventHandler _activated;
        private string _caption;
        private Func<IToolStripMenuItem[]> _getDropDownItems;
        private bool _hover;
        private int _id;
        private string _name;
        private RibbonItemStyles _ribbonStyle;
        private object _tag;
        private bool _enabled = true;

        public BaseRibbonItem(CGRect frameRect) : base(frameRect)
        {
            this.Init();
        }

        public BaseRibbonItem()
        {
            this.Init();
        }

        public BaseRibbonItem(NSCoder coder) : base(coder)
        {
            this.Init();
        }

        public BaseRibbonItem(NSObjectFlag t) : base(t)
        {
            this.Init();
        }

        public BaseRibbonItem(IntPtr handle) : base(handle)
        {
            this.Init();
        }

        [Export("ActionName")]
        public string ActionName { get => _actionName; set => _actionName = value; }

        public EventHandler Activated { get => _activated; set => _activated = value; }

        public string Caption { get => _caption; set => _caption = value; }

        /// <summary>
        /// Never null when no provider is set, because it falls back to an empty array. The
        /// provider is called on every read, so each access can yield a fresh array.
        /// </summary>
        public IToolStripMenuItem[] DropDownItems
        {
            get
            {
                if (GetDropDownItems != null)
                {
                    return GetDropDownItems();
                }

                return new IToolStripMenuItem[] { };
            }
        }

        [Export("enabled")]
        public bool Enabled
        {
            get => _enabled;
            // The will/did change pair notifies key-value observers and bindings of "enabled";
            // writing the field directly would leave bound views stale. Glyph, IsResponding,
            // LargeGlyph and State follow the same pattern.
            set
            {
                WillChangeValue("enabled");
                _enabled = value;
                DidChangeValue("enabled");
            }
        }

        public Func<IToolStripMenuItem[]> GetDropDownItems { get => _getDropDownItems; set => _getDropDownItems = value; }

        [Export("glyph")]
        public NSImage Glyph
        {
            get => _glyph;
            set
            {
                WillChangeValue("glyph");
                this._glyph = value;
                DidChangeValue("glyph");
            }
        }

        public bool Hover { get => _hover; set => _hover = value; }

        public int Id { get => _id; set => _id = value; }

        [Export("isResponding")]
        public bool IsResponding
        {
            get => _isResponding;
            set
            {
                WillChangeValue("isResponding");
                _isResponding = value;
                DidChangeValue("isResponding");
            }
        }

        [Export("largeGlyph")]
        public NSImage LargeGlyph
        {
            get => _largeGlyph;
            set
            {
                WillChangeValue("largeGlyph");
                _largeGlyph = value;
                DidChangeValue("largeGlyph");
            }
        }

        public string Name { get => _name; set => _name = value; }

        [Export(RibbonConstants.ribbonStyleProperty)]
        public RibbonItemStyles RibbonStyle { get => _ribbonStyle; set => _ribbonStyle = value; }

        [Export("state")]
        public NSCellStateValue State
        {
            get => _state;
            set
            {
                WillChangeValue("state");
                _state = value;
                DidChangeValue("state");
            }
        }

        public object Tag { get => _tag; set => _tag = value; }

        /// <summary>
        /// Inverts the view's Hidden flag, so setting Visible to false hides the view and setting
        /// it to true shows it.
        /// </summary>
        [Export("Visible")]
        public bool Visible { get => !Hidden; set => Hidden = !value; }

        /// <summary>
        /// Returns null here. Types placed in a RibbonPageGroup need an override that returns a
        /// copy, since the group sets the frame of the result right away.
        /// </summary>
        public virtual BaseRibbonItem Clone()
        {
            return null;
        }

        /// <summary>
        /// The hover fill is drawn only when the item is enabled, hovered and a BarButtonSubItem;
        /// it covers the dirty rect and skips the base drawing. Every other case draws as a plain
        /// view.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            if (Enabled == true)
            {
                if (Hover == true && this is BarButtonSubItem)
                {
                    ColorConstants.HoveredRibbonItem.SetFill();
                    NSBezierPath.FromRect(dirtyRect).Fill();
                    return;
                }
            }

            base.DrawRect(dirtyRect);
        }

        public virtual void LoadControl()
        {
        }

        /// <summary>
        /// Gives the view a menu whose delegate holds a back-reference to this item, so the
        /// delegate can read the item's drop-down items and subviews.
        /// </summary>
        private void Init()
        {
            this.Menu = new NSMenu
            {
                Delegate = new RibbonItemMenuDelegate(this)
            };
        }

        private class RibbonItemMenuDelegate : NSMenuDelegate
        {
            private readonly BaseRibbonItem _owner;

            public RibbonItemMenuDelegate(BaseRibbonItem owner)
            {
                this._owner = owner;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// After the menu closes, each direct NSButton child gets its highlight cleared and an
            /// empty mouse-up event, so no button is left drawn as highlighted.
            /// </summary>
            public override void MenuDidClose(NSMenu menu)
            {
                foreach (var view in _owner.Subviews)
                {
                    var button = view as NSButton;

                    if (button != null)
                    {
                        button.Cell.Highlighted = false;
                        button.MouseUp(new NSEvent());
                    }
                }
            }

            /// <summary>
            /// Rebuilds the menu from scratch on every update, so entries from an earlier opening
            /// never remain. Each drop-down item must be a ToolStripMenuItem whose clone is an
            /// NSMenuItem, or the casts throw. An NSMenuItem can belong to only one menu, so a
            /// clone is added rather than the source item.
            /// </summary>
            public override void NeedsUpdate(NSMenu menu)
            {
                menu.RemoveAllItems();

                // DropDownItems is read twice here, so the provider runs twice per update.
                if (this._owner.DropDownItems != null)
                {
                    Array.ForEach(this._owner.DropDownItems, item =>
                    {
                        var newitem = (NSMenuItem)((ToolStripMenuItem)item).Clone();
                        menu.AddItem(newitem);
                    });
                }
            }
        }
    }
}
