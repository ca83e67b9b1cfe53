/*
 * Adapts a cross-platform menu item to an AppKit NSMenuItem. Child items live in DropDownItems,
 * not in a native menu. Each time AppKit asks the submenu to update, a nested delegate rebuilds it
 * from clones of those children and raises will/did events around the rebuild. A click reaches
 * OnActivated through the "onActivated:" selector with the item as its own target, then runs
 * Command.Handler. Validation checks LockService first and then the command's target. Images load
 * lazily from SvgName through skin prefixes, and many properties raise key-value change
 * notifications under exported names so bindings can observe them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.Drawing;
using Drawing = Daldevel.Drawing;

namespace Client
{
	public class ToolStripMenuItem : NSMenuItem, IToolStripMenuItem, IManagedMenuItem, ICloneable
	{
		/// <summary>
		/// Submenu delegate that belongs to one owner item; item clones made in the copy
		/// constructor reuse it, so they share its event subscribers.
		/// </summary>
		private class MenuDelegate : NSMenuDelegate
		{
			private readonly ToolStripMenuItem _owner;

			public MenuDelegate(ToolStripMenuItem owner)
			{
				_owner = owner;
			}

			public event EventHandler SubmenuWillNeedsUpdate;
			public event EventHandler SubmenuDidNeedsUpdate;

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
				
			}

			/// <summary>
			/// Rebuilds the whole submenu on every update: it clears the menu and adds fresh clones
			/// of the owner's arranged children. Each child must be a ToolStripMenuItem, or the
			/// cast throws. Clones are needed because an NSMenuItem can belong to only one NSMenu
			/// at a time.
			/// </summary>
			public override void NeedsUpdate(NSMenu menu)
			{
				SubmenuWillNeedsUpdate?.Invoke(menu, EventArgs.Empty);

				// Keeps the native menu title in step with the owner's current title before the
				// items are replaced.
				menu.Title = _owner.Title;
				menu.RemoveAllItems();

				if (_owner.HasSubmenu)
				{
					_owner.DropDownItems.GetArrangedMenuItems().ForEach(item =>
					{
						var clone = (NSMenuItem)((ToolStripMenuItem)item).Clone();
						// The clone gets the source item's current Enabled value, so the rebuilt
						// menu shows the same enabled state.
						clone.Enabled = item.Enabled;
						menu.AddItem(clone);
					});
				}

				SubmenuDidNeedsUpdate?.Invoke(menu, EventArgs.Empty);
			}
		}

		#region Fields

		/// <summary>
		/// Each prefix is joined to SvgName to form an image resource key, for example
		/// SkinImagePrefix + svgName in GetLargeSkinImage.
		/// </summary>
		private const string SkinImagePrefix = "SKIN_IMAGE_PREFIX";
		private const string RibbonSkinImagePrefix = "RIBBON_SKIN_IMAGE_PREFIX";

		private readonly bool _isSeparatorItem;
		private Drawing.Image _dashboardLargeImage;
		private Drawing.Image _dashboardSmallImage;
		private Drawing.Image _largeImage;
		private Drawing.Image _ribbonLargeImage;
		private Drawing.Image _ribbonSmallImage;
		private Func<bool> _shouldCheck;
		private Func<bool> _shouldEnable;
		private string _textRibbon;
		private bool _canLock;
		private Command _command;
		private List<IToolStripMenuItem> _dropDownItems;
		private bool _isInformative;
		private string _name;
		private string _svgName;
		private Drawing.Image _templateImage;
		/// <summary>
		/// Storage for the object-valued tag; the public Tag below hides NSMenuItem's integer Tag,
		/// which is exposed as ID instead.
		/// </summary>
		object IToolStripMenuItem.Tag { get; set; }

		/// <summary>
		/// The IToolStripMenuItem Tag, as the menu code sets it on the item itself; the integer Tag of
		/// NSMenuItem is ID.
		/// </summary>
		public new object Tag
		{
			get { return ((IToolStripMenuItem)this).Tag; }
			set { ((IToolStripMenuItem)this).Tag = value; }
		}

		private MenuDelegate Delegate
		{
			get { return _delegate; }
			set { _delegate = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Sets defaults: never checked, always enabled, lockable. It creates the delegate and a
		/// submenu wired to it before any children exist; the Submenu getter returns null until
		/// DropDownItems is non-empty.
		/// </summary>
		public ToolStripMenuItem()
		{
			ShouldCheck = () => false;
			ShouldEnable = () => true;
			DropDownItems = new List<IToolStripMenuItem>();
			Delegate = new MenuDelegate(this);
			Submenu = new NSMenu()
			{
				Delegate = Delegate
			};

			CanLock = true;

			// Routes activation to OnActivated on this instance, and makes AppKit call this
			// object's validateMenuItem:.
			Action = new ObjCRuntime.Selector("onActivated:");
			Target = this;
		}
 
 		/// <summary>
 		/// Wraps an existing native handle. It creates no delegate, submenu, action or target, and
 		/// CanLock stays false.
 		/// </summary>
 		public ToolStripMenuItem(nint handle)
			: base(handle)
		{
			ShouldCheck = () => false;
			ShouldEnable = () => true;
			DropDownItems = new List<IToolStripMenuItem>();
		}

		public ToolStripMenuItem(string text)
			: this()
		{
			Text = text;
		}


		/// <summary>
		/// The separator flag is readonly and can be set only here; IsSeparatorItem returns it.
		/// </summary>
		public ToolStripMenuItem(bool isSeparatorItem)
			: this()
		{
			_isSeparatorItem = isSeparatorItem;
		}

		#endregion

		#region Clone

		public virtual object Clone()
		{
			return new ToolStripMenuItem(this);
		}

		/// <summary>
		/// Runs this() first, which creates a new delegate and submenu, then replaces Delegate with
		/// the source's delegate. The child list is copied shallowly into a new list, so the clone
		/// shares the child item objects.
		/// </summary>
		private ToolStripMenuItem(ToolStripMenuItem item)
			: this()
		{
			Image = item.Image;
			LargeImage = item.LargeImage;
			Name = item.Name;
			Text = item.Text;
			Visible = item.Visible;
			Enabled = item.Enabled;
			Command = item.Command;
			DropDownItems.AddRange(item.DropDownItems);
			Delegate = item.Delegate;

			// Submenu is non-null only when children were copied, so the shared delegate is
			// attached to the native menu only in that case.
			if(Submenu != null)
			{
				Submenu.Delegate = Delegate;
			}
			KeyEquivalent = item.KeyEquivalent;
			KeyEquivalentModifierMask = item.KeyEquivalentModifierMask;
			((IToolStripMenuItem)this).Tag = ((IToolStripMenuItem)item).Tag;
			Alternate = item.Alternate;
			CanLock = item.CanLock;
		}

		#endregion
		
		#region Events

		public event EventHandler SubMenuWillNeedsUpdate
		{
			add { Delegate.SubmenuWillNeedsUpdate += value; }
			remove { Delegate.SubmenuWillNeedsUpdate -= value; }
		}

		public event EventHandler SubMenuDidNeedsUpdate
		{
			add { Delegate.SubmenuDidNeedsUpdate += value; }
			remove { Delegate.SubmenuDidNeedsUpdate -= value; }
		}

		#endregion
		
		#region NsMenuItem
		
		/// <summary>
		/// AppKit's native copy path. It copies the managed state that base.Copy does not carry.
		/// Unlike Clone, it shares the same DropDownItems list instance.
		/// </summary>
		public override NSObject Copy(NSZone zone)
		{
			var result = base.Copy(zone);
			var copy = result as ToolStripMenuItem;

			if (copy != null)
			{
				copy.ShouldCheck = ShouldCheck;
				copy.ShouldEnable = ShouldEnable;
				copy.Name = Name;
				copy.Checked = Checked;
				copy.Enabled = Enabled;
				copy.ID = ID;
				copy.DropDownItems = DropDownItems;
				copy.Command = Command;
			}

			return result;
		}

		/// <summary>
		/// Does nothing when there is no command or handler. Exceptions go to LogManager instead of
		/// propagating into the native event loop.
		/// </summary>
		public void PerformAction(NSObject sender)
		{
			if(Command != null && Command.Handler != null)
			{
				try
				{
					Command.Handler(sender, EventArgs.Empty);
				}
				catch(Exception ex)
				{
					LogManager.HandleException(ex);
				}
			}
		}

		[Export("onActivated:")]
		private void OnActivated(NSObject sender)
		{
			PerformAction(sender);
		}
		
		/// <summary>
		/// While the app is locked, only ToolStripMenuItems with CanLock false stay enabled. With
		/// the default CanLock true, the item is disabled, and any other NSMenuItem type is
		/// disabled too. When not locked, the command target decides, and items without one stay
		/// enabled.
		/// </summary>
		[Export("validateMenuItem:")]
		public bool ValidateMenuItem(NSMenuItem menu)
		{
			var item = menu as ToolStripMenuItem;

			if(LockService.IsLocked)
			{
				return !(item == null || item.CanLock);
			}
			
			if (item?.Command != null && item.Command.Target != null)
			{
				return item.Command.Target.ValidateMenuItem(item);
			}
			
			return true;
		}

		/// <summary>
		/// Same lock rule as ValidateMenuItem, applied to the toolbar item's menu form
		/// representation. It also sets item.Enabled directly in the lock branch and the default
		/// branch; in the command-target branch the target's method decides.
		/// </summary>
		[Export("validateToolbarItem:")]
		public virtual bool ValidateToolbarItem(NSToolbarItem item)
		{
			var menuItem = item.MenuFormRepresentation as ToolStripMenuItem;

			if(LockService.IsLocked)
			{
				if(menuItem == null || menuItem.CanLock)
				{
					item.Enabled = false;
					return false;
				}
				else
				{
					item.Enabled = true;
					return true;
				}
			}

			if(menuItem != null && menuItem.Command != null && menuItem.Command.Target != null)
			{
				return menuItem.Command.Target.ValidateToolbarItem(item, menuItem);
			}

			item.Enabled = true;

			return true;
		}

		#endregion

		#region Skin images

		private static Drawing.Image GetLargeSkinImage(string svgName)
		{
			return ImageResources.GetLargeImage(SkinImagePrefix + svgName, null);
		}

		private static Drawing.Image GetSmallSkinImage(string svgName)
		{
			return ImageResources.GetSmallImage(SkinImagePrefix + svgName, null);
		}

		private static Drawing.Image GetLargeRibbonSkinImage(string svgName)
		{
			return ImageResources.GetLargeImage(RibbonSkinImagePrefix + svgName, null);
		}

		private static Drawing.Image GetSmallRibbonSkinImage(string svgName)
		{
			return ImageResources.GetSmallImage(RibbonSkinImagePrefix + svgName, null);
		}

		#endregion
		
		#region IToolStripItem

		public bool CanLock
		{
			get { return _canLock; }
			set { _canLock = value; }
		}

		/// <summary>
		/// Maps onto the native State, so a mixed state reads as false.
		/// </summary>
		public bool Checked
		{
			get { return State == NSCellStateValue.On; }
			set { State = value
				? NSCellStateValue.On
				: NSCellStateValue.Off;
			}
		}

		public Command Command
		{
			get { return _command; }
			set { _command = value; }
		}

		/// <summary>
		/// Resolved lazily on first read: the skin image for SvgName if SvgName is set, otherwise
		/// LargeImage. A null result is not cached, so the next read tries again; setting null
		/// clears the cache.
		/// </summary>
		public Drawing.Image DashboardLargeImage
		{
			get
			{
				if(_dashboardLargeImage == null)
				{
					if(!String.IsNullOrEmpty(SvgName))
					{
						_dashboardLargeImage = GetLargeSkinImage(SvgName);
					}
					else
					{
						_dashboardLargeImage = LargeImage;
					}
				}
				return _dashboardLargeImage;
			}
			set { _dashboardLargeImage = value; }
		}

		/// <summary>
		/// Same lazy rule as DashboardLargeImage, but the fallback is the native menu Image
		/// converted to a drawing image.
		/// </summary>
		public Drawing.Image DashboardSmallImage
		{
			get
			{
				if (_dashboardSmallImage == null)
				{
					if (!String.IsNullOrEmpty(SvgName))
					{
						_dashboardSmallImage = GetSmallSkinImage(SvgName);
					}
					else
					{
						_dashboardSmallImage = Image.ToDrawingImage();
					}
				}
				return _dashboardSmallImage;
			}
			set { _dashboardSmallImage = value; }
		}

		public List<IToolStripMenuItem> DropDownItems
		{
			get { return _dropDownItems; }
			set { _dropDownItems = value;}
		}

		/// <summary>
		/// Wrapped in will/did change calls so observers of "Enabled" are notified.
		/// </summary>
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				WillChangeValue("Enabled");
				base.Enabled = value;
				DidChangeValue("Enabled");
			}
		}

		/// <summary>
		/// Derived from DropDownItems rather than from the native submenu; the Submenu getter and
		/// NeedsUpdate both depend on it.
		/// </summary>
		public override bool HasSubmenu
		{
			get { return DropDownItems.Any(); }
		}

		[Export("hidden")]
		public override bool Hidden
		{
			get { return base.Hidden; }
			set
			{
				WillChangeValue("hidden");
				base.Hidden = value;
				DidChangeValue("hidden");
			}
		}

		/// <summary>
		/// Stored in the native integer tag of NSMenuItem.
		/// </summary>
		public nint ID
		{
			get { return base.Tag; }
			set { base.Tag = value; }
		}

		public bool IsInformative
		{
			get { return _isInformative; }
			set { _isInformative = value;}
		}

		public override bool IsSeparatorItem
		{
			get { return _isSeparatorItem; }
		}

		public Drawing.Image LargeImage
		{
			get { return _largeImage; }
			set { _largeImage = value; }
		}

		/// <summary>
		/// Each read converts the image again and sizes the result to 32x32 points.
		/// </summary>
		[Export("largeImage")]
		public NSImage LargeImageNative
		{
			get
			{
				if (LargeImage == null)
				{
					return null;
				}

				NSImage img = LargeImage.ToNSImage();
				if (img != null)
				{
					img.Size = new CoreGraphics.CGSize(32, 32);
				}
				return img;
			}
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[Export("dashboardLargeImage")]
		public NSImage NativeDashboardLargeImage
		{
			get
			{
				if (DashboardLargeImage == null)
				{
					return null;
				}

				NSImage img = DashboardLargeImage.ToNSImage();
				img.Size = new CoreGraphics.CGSize(32, 32);
				return img;
			}
		}

		/// <summary>
		/// Small variants use 16x16 points and large ones 32x32.
		/// </summary>
		[Export("dashboardSmallImage")]
		public NSImage NativeDashboardSmallImage
		{
			get
			{
				if (DashboardSmallImage == null)
				{
					return null;
				}
				NSImage img = DashboardSmallImage.ToNSImage();
				img.Size = new CoreGraphics.CGSize(16, 16);
				return img;
			}
		}

		[Export("ribbonLargeImage")]
		public NSImage NativeRibbonLargeImage
		{
			get
			{
				if (RibbonLargeImage == null)
				{
					return null;
				}

				NSImage img = RibbonLargeImage.ToNSImage();
				img.Size = new CoreGraphics.CGSize(32, 32);
				return img;
			}
		}

		[Export("ribbonSmallImage")]
		public NSImage NativeRibbonSmallImage
		{
			get
			{
				if (RibbonSmallImage == null)
				{
					return null;
				}
				NSImage img = RibbonSmallImage.ToNSImage();
				img.Size = new CoreGraphics.CGSize(16, 16);
				return img;
			}
		}

		/// <summary>
		/// Unlike the dashboard images there is no fallback: without SvgName and without an
		/// explicitly set image, it returns null. Setting null lets the next read reload the image
		/// from SvgName.
		/// </summary>
		public Drawing.Image RibbonLargeImage
		{
			get
			{
				if (_ribbonLargeImage == null)
				{
					if (!String.IsNullOrEmpty(SvgName))
					{
						_ribbonLargeImage = GetLargeRibbonSkinImage(SvgName);
					}
				}
				return _ribbonLargeImage;
			}
			set
			{
				WillChangeValue("ribbonLargeImage");
				_ribbonLargeImage = value;
				DidChangeValue("ribbonLargeImage");
			}
		}

		public Drawing.Image RibbonSmallImage
		{
			get
			{
				if (_ribbonSmallImage == null)
				{
					if (!String.IsNullOrEmpty(SvgName))
					{
						_ribbonSmallImage = GetSmallRibbonSkinImage(SvgName);
					}
				}
				return _ribbonSmallImage;
			}
			set
			{
				WillChangeValue("ribbonSmallImage");
				_ribbonSmallImage = value;
				DidChangeValue("ribbonSmallImage");
			}
		}

		public Func<bool> ShouldCheck
		{
			get { return _shouldCheck; }
			set { _shouldCheck = value; }
		}

		public Func<bool> ShouldEnable
		{
			get { return _shouldEnable; }
			set { _shouldEnable = value; }
		}

		[Export("state")]
		public override NSCellStateValue State
		{
			get { return base.State; }
			set
			{
				WillChangeValue("state");
				base.State = value;
				DidChangeValue("state");
			}
		}

		/// <summary>
		/// Returning null when there are no children hides the submenu from AppKit, while
		/// base.Submenu still keeps the menu and its delegate for later.
		/// </summary>
		public override NSMenu Submenu
		{
			get { return HasSubmenu ? base.Submenu : null; }
			set { base.Submenu = value; }
		}

		public string SvgName
		{
			get { return _svgName; }
			set { _svgName = value; }
		}

		/// <summary>
		/// A null image, or one that does not convert to NSImage, is ignored and the previous image
		/// stays. Accepted images are sized to 16x16 points.
		/// </summary>
		Drawing.Image IToolStripMenuItem.Image
		{
			get { return Image.ToDrawingImage(); }
			set
			{
				if (value != null && value.ToNSImage() != null)
				{
					Image = value.ToNSImage();
					Image.Size = new CoreGraphics.CGSize(16, 16);
				}

			}
		}

		public Drawing.Image TemplateImage
		{
			get { return _templateImage; }
			set { _templateImage = value; }
		}

		/// <summary>
		/// A null Text is stored as an empty string, because Title is used as the backing value.
		/// </summary>
		public string Text
		{
			get { return Title; }
			set { Title = value ?? string.Empty; }
		}
		
		/// <summary>
		/// An empty stored value falls back to Text with TrimDots applied. The setter also stores
		/// the trimmed value.
		/// </summary>
		[Export("textRibbon")]
		public string TextRibbon
		{
			get
			{
				return String.IsNullOrEmpty(_textRibbon) ? Text.TrimDots() : _textRibbon;
			}
			set
			{
				WillChangeValue("textRibbon");
				_textRibbon = value.TrimDots();
				DidChangeValue("textRibbon");
			}
		}

		[Export("title")]
		public override string Title
		{
			get { return base.Title; }
			set
			{
				WillChangeValue("title");
				base.Title = value;
				DidChangeValue("title");
			}
		}

		/// <summary>
		/// Inverse of Hidden. Setting it goes through Hidden's setter, which raises the "hidden"
		/// notifications.
		/// </summary>
		[Export("visible")]
		public bool Visible
		{
			get { return !Hidden; }
			set { Hidden = !value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Backing field for the private Delegate property; the default constructor sets it, and
		/// the copy constructor replaces it with the source item's delegate.
		/// </summary>
		private MenuDelegate _delegate;

		#endregion
	}
}
