/*
 * Exposes a native Objective-C tab bar view to managed code. Each property and method sends one
 * Objective-C message to the native instance and converts the reply, so the managed object keeps
 * no state of its own beyond its handle. Selector names are resolved once into static handle
 * fields, and every accessor reuses them. Each constructor sets IsDirectBinding first, and every
 * accessor branches on it: a plain instance messages its own handle, while a managed subclass
 * messages the native superclass, so an exported override that calls base does not dispatch back
 * into itself. Reference-typed setters reject null before any message is sent.
 */
using System;
using System.ComponentModel;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar;

/// <summary>
/// The true argument marks this class as a wrapper over the existing native class of that name, so
/// registration binds to it rather than defining a new Objective-C class. A managed subclass still
/// gets its own native subclass, which is the case where IsDirectBinding turns out false.
/// </summary>
[Register("MMTabBarView", true)]
public class MMTabBarView : NSView
{
    /// <summary>
    /// Each constant holds the Objective-C selector text for one getter, setter or method. A
    /// trailing colon, as in removeTabViewItem:, marks a selector that takes one argument, and the
    /// matching C# name ends in an underscore.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selAllowsBackgroundTabClosing = "allowsBackgroundTabClosing";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selAllowsScrubbing = "allowsScrubbing";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selAutomaticallyAnimates = "automaticallyAnimates";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selButtonMaxWidth = "buttonMaxWidth";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selButtonMinWidth = "buttonMinWidth";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selButtonOptimumWidth = "buttonOptimumWidth";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selCanCloseOnlyTab = "canCloseOnlyTab";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selDelegate = "delegate";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selDisableTabClose = "disableTabClose";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selHasBoldSelection = "hasBoldSelection";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selHideForSingleTab = "hideForSingleTab";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selLeftMargin = "leftMargin";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selNeedsUpdate = "needsUpdate";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selNeverCropButtonsTitle = "neverCropButtonsTitle";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selNumberOfTabViewItems = "numberOfTabViewItems";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selOnlyShowCloseOnHover = "onlyShowCloseOnHover";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selPartnerView = "partnerView";
    /// <summary>
    /// Takes one argument, the tab view item to remove, hence the colon.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selRemoveTabViewItem_ = "removeTabViewItem:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selResizeTabsToFitTotalWidth = "resizeTabsToFitTotalWidth";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSelectTabViewItem_ = "selectTabViewItem:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSelectedAttachedButton = "selectedAttachedButton";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSelectedTabViewItem = "selectedTabViewItem";
    /// <summary>
    /// Setter selectors start here: each is the getter name with a set prefix, a capital letter and
    /// a trailing colon, following the usual Objective-C property naming.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetAllowsBackgroundTabClosing_ = "setAllowsBackgroundTabClosing:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetAllowsScrubbing_ = "setAllowsScrubbing:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetAutomaticallyAnimates_ = "setAutomaticallyAnimates:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetButtonMaxWidth_ = "setButtonMaxWidth:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetButtonMinWidth_ = "setButtonMinWidth:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetButtonOptimumWidth_ = "setButtonOptimumWidth:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetCanCloseOnlyTab_ = "setCanCloseOnlyTab:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetDelegate_ = "setDelegate:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetDisableTabClose_ = "setDisableTabClose:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetHasBoldSelection_ = "setHasBoldSelection:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetHideForSingleTab_ = "setHideForSingleTab:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetNeedsUpdate_ = "setNeedsUpdate:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetNeverCropButtonsTitle_ = "setNeverCropButtonsTitle:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetOnlyShowCloseOnHover_ = "setOnlyShowCloseOnHover:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetPartnerView_ = "setPartnerView:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetResizeTabsToFitTotalWidth_ = "setResizeTabsToFitTotalWidth:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetShowAddTabButton_ = "setShowAddTabButton:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetSizeButtonsToFit_ = "setSizeButtonsToFit:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetStyle_ = "setStyle:";
    /// <summary>
    /// The by-name style selector, distinct from setStyle: two entries above, which takes a style
    /// object instead of a name.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetStyleNamed_ = "setStyleNamed:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetTabView_ = "setTabView:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetTearOffStyle_ = "setTearOffStyle:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSetUseOverflowMenu_ = "setUseOverflowMenu:";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selShowAddTabButton = "showAddTabButton";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selSizeButtonsToFit = "sizeButtonsToFit";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selStyle = "style";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selTabView = "tabView";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selTearOffStyle = "tearOffStyle";
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    const string selUseOverflowMenu = "useOverflowMenu";

    /// <summary>
    /// Looked up once, when the type is first initialized, and then reused by every call. A
    /// selector handle is the same for every instance, so one static copy serves all of them.
    /// Renaming a native selector means changing both this lookup and the matching Export
    /// attribute, or the exported name and the message actually sent would disagree.
    /// </summary>
    static readonly IntPtr selAllowsBackgroundTabClosingHandle = Selector.GetHandle("allowsBackgroundTabClosing");
    static readonly IntPtr selAllowsScrubbingHandle = Selector.GetHandle("allowsScrubbing");
    static readonly IntPtr selAutomaticallyAnimatesHandle = Selector.GetHandle("automaticallyAnimates");
    static readonly IntPtr selButtonMaxWidthHandle = Selector.GetHandle("buttonMaxWidth");
    static readonly IntPtr selButtonMinWidthHandle = Selector.GetHandle("buttonMinWidth");
    static readonly IntPtr selButtonOptimumWidthHandle = Selector.GetHandle("buttonOptimumWidth");
    static readonly IntPtr selCanCloseOnlyTabHandle = Selector.GetHandle("canCloseOnlyTab");
    static readonly IntPtr selDelegateHandle = Selector.GetHandle("delegate");
    static readonly IntPtr selDisableTabCloseHandle = Selector.GetHandle("disableTabClose");
    static readonly IntPtr selHasBoldSelectionHandle = Selector.GetHandle("hasBoldSelection");
    static readonly IntPtr selHideForSingleTabHandle = Selector.GetHandle("hideForSingleTab");
    static readonly IntPtr selLeftMarginHandle = Selector.GetHandle("leftMargin");
    /// <summary>
    /// Unlike leftMargin, needsUpdate has a setter handle below as well, so it is both readable and
    /// writable.
    /// </summary>
    static readonly IntPtr selNeedsUpdateHandle = Selector.GetHandle("needsUpdate");
    static readonly IntPtr selNeverCropButtonsTitleHandle = Selector.GetHandle("neverCropButtonsTitle");
    static readonly IntPtr selNumberOfTabViewItemsHandle = Selector.GetHandle("numberOfTabViewItems");
    static readonly IntPtr selOnlyShowCloseOnHoverHandle = Selector.GetHandle("onlyShowCloseOnHover");
    static readonly IntPtr selPartnerViewHandle = Selector.GetHandle("partnerView");
    /// <summary>
    /// Methods that take an item, such as removeTabViewItem: here and selectTabViewItem: two lines
    /// down, pass the item's native pointer as their only argument.
    /// </summary>
    static readonly IntPtr selRemoveTabViewItem_Handle = Selector.GetHandle("removeTabViewItem:");
    static readonly IntPtr selResizeTabsToFitTotalWidthHandle = Selector.GetHandle("resizeTabsToFitTotalWidth");
    static readonly IntPtr selSelectTabViewItem_Handle = Selector.GetHandle("selectTabViewItem:");
    static readonly IntPtr selSelectedAttachedButtonHandle = Selector.GetHandle("selectedAttachedButton");
    static readonly IntPtr selSelectedTabViewItemHandle = Selector.GetHandle("selectedTabViewItem");
    /// <summary>
    /// Setter handles keep the trailing colon. Without it the name would refer to a different
    /// selector that takes no argument.
    /// </summary>
    static readonly IntPtr selSetAllowsBackgroundTabClosing_Handle = Selector.GetHandle("setAllowsBackgroundTabClosing:");
    static readonly IntPtr selSetAllowsScrubbing_Handle = Selector.GetHandle("setAllowsScrubbing:");
    static readonly IntPtr selSetAutomaticallyAnimates_Handle = Selector.GetHandle("setAutomaticallyAnimates:");
    static readonly IntPtr selSetButtonMaxWidth_Handle = Selector.GetHandle("setButtonMaxWidth:");
    static readonly IntPtr selSetButtonMinWidth_Handle = Selector.GetHandle("setButtonMinWidth:");
    static readonly IntPtr selSetButtonOptimumWidth_Handle = Selector.GetHandle("setButtonOptimumWidth:");
    static readonly IntPtr selSetCanCloseOnlyTab_Handle = Selector.GetHandle("setCanCloseOnlyTab:");
    static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle("setDelegate:");
    static readonly IntPtr selSetDisableTabClose_Handle = Selector.GetHandle("setDisableTabClose:");
    static readonly IntPtr selSetHasBoldSelection_Handle = Selector.GetHandle("setHasBoldSelection:");
    static readonly IntPtr selSetHideForSingleTab_Handle = Selector.GetHandle("setHideForSingleTab:");
    static readonly IntPtr selSetNeedsUpdate_Handle = Selector.GetHandle("setNeedsUpdate:");
    static readonly IntPtr selSetNeverCropButtonsTitle_Handle = Selector.GetHandle("setNeverCropButtonsTitle:");
    static readonly IntPtr selSetOnlyShowCloseOnHover_Handle = Selector.GetHandle("setOnlyShowCloseOnHover:");
    static readonly IntPtr selSetPartnerView_Handle = Selector.GetHandle("setPartnerView:");
    static readonly IntPtr selSetResizeTabsToFitTotalWidth_Handle = Selector.GetHandle("setResizeTabsToFitTotalWidth:");
    static readonly IntPtr selSetShowAddTabButton_Handle = Selector.GetHandle("setShowAddTabButton:");
    static readonly IntPtr selSetSizeButtonsToFit_Handle = Selector.GetHandle("setSizeButtonsToFit:");
    static readonly IntPtr selSetStyle_Handle = Selector.GetHandle("setStyle:");
    /// <summary>
    /// Used only by SetStyle(NSString). The Style property setter uses the setStyle: handle on the
    /// line before.
    /// </summary>
    static readonly IntPtr selSetStyleNamed_Handle = Selector.GetHandle("setStyleNamed:");
    static readonly IntPtr selSetTabView_Handle = Selector.GetHandle("setTabView:");
    static readonly IntPtr selSetTearOffStyle_Handle = Selector.GetHandle("setTearOffStyle:");
    static readonly IntPtr selSetUseOverflowMenu_Handle = Selector.GetHandle("setUseOverflowMenu:");
    static readonly IntPtr selShowAddTabButtonHandle = Selector.GetHandle("showAddTabButton");
    static readonly IntPtr selSizeButtonsToFitHandle = Selector.GetHandle("sizeButtonsToFit");
    /// <summary>
    /// The getter for the style object. It pairs with setStyle:, not with setStyleNamed:, so
    /// reading Style after SetStyle(name) returns whatever object the native side chose for that
    /// name.
    /// </summary>
    static readonly IntPtr selStyleHandle = Selector.GetHandle("style");
    static readonly IntPtr selTabViewHandle = Selector.GetHandle("tabView");
    static readonly IntPtr selTearOffStyleHandle = Selector.GetHandle("tearOffStyle");
    static readonly IntPtr selUseOverflowMenuHandle = Selector.GetHandle("useOverflowMenu");

    /// <summary>
    /// Native class pointer looked up by the same name the Register attribute uses.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    static readonly IntPtr class_ptr = Class.GetHandle("MMTabBarView");

    /// <summary>
    /// Creates a fresh native instance through init. The base call with NSObjectFlag.Empty skips
    /// NSObject's own initialization, so this constructor decides how init is sent.
    /// InitializeHandle then adopts whatever pointer init returns, which matters because an
    /// Objective-C init may return a different object than the one allocated.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Export("init")]
    public MMTabBarView() : base(NSObjectFlag.Empty)
    {
        // This is an exact type test: it is true only for MMTabBarView itself and false for any
        // managed subclass. It must be set before the branch below, which relies on it to choose
        // between msgSend and msgSendSuper.
        IsDirectBinding = GetType() == typeof(MMTabBarView);
        if (IsDirectBinding)
        {
            // Direct case: init is dispatched through the object's own class.
            InitializeHandle(API.Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
        }
        else
        {
            // Subclass case: SuperHandle targets the native MMTabBarView implementation of init,
            // so a subclass that exports its own init is not re-entered from here.
            InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
        }
    }

    /// <summary>
    /// Rebuilds the view from an archive, for example when a nib or storyboard that contains it is
    /// loaded. It is marked as the designated initializer, so a subclass constructor taking an
    /// NSCoder should chain to this one.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    [DesignatedInitializer]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Export("initWithCoder:")]
    public MMTabBarView(NSCoder coder) : base(NSObjectFlag.Empty)
    {
        // Same exact-type rule as the init constructor, and again set before the message is
        // chosen.
        IsDirectBinding = GetType() == typeof(MMTabBarView);
        if (IsDirectBinding)
        {
            // coder.Handle is read without a null check, so a null coder throws
            // NullReferenceException here before any message is sent.
            InitializeHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, Selector.GetHandle("initWithCoder:"), coder.Handle), "initWithCoder:");
        }
        else
        {
            // The coder pointer is passed unchanged as the single argument of initWithCoder:, this
            // time dispatched to the native superclass implementation.
            InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, Selector.GetHandle("initWithCoder:"), coder.Handle), "initWithCoder:");
        }
    }

    /// <summary>
    /// Intended for subclasses that take over native initialization themselves. It only records
    /// IsDirectBinding and sends no init message of its own.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public MMTabBarView(NSObjectFlag t) : base(t)
    {
        IsDirectBinding = GetType() == typeof(MMTabBarView);
    }

    /// <summary>
    /// Wraps a native instance that already exists, for example one that Runtime.GetNSObject meets
    /// for the first time. No message is sent; it only records which dispatch path later calls will
    /// use.
    /// </summary>
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public MMTabBarView(IntPtr handle) : base(handle)
    {
        IsDirectBinding = GetType() == typeof(MMTabBarView);
    }

    // bool allowsBackgroundTabClosing
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool AllowsBackgroundTabClosing
    {
        // Read from the native object on every access. Nothing is cached on the managed side, so a
        // value changed natively shows up on the next read.
        [Export("allowsBackgroundTabClosing")]
        get
        {
            // This branch repeats in every accessor. IsDirectBinding is assigned only in the
            // constructors, so every call on a given instance takes the same path.
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selAllowsBackgroundTabClosingHandle);
            }
            else
            {
                // msgSendSuper on SuperHandle runs the native MMTabBarView getter even when a
                // managed subclass overrides this property with its own export.
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selAllowsBackgroundTabClosingHandle);
            }
        }
        // Sends the C# bool as the selector's single argument through the bool message variant.
        // The setter returns nothing, so the managed side gets no confirmation of the change.
        [Export("setAllowsBackgroundTabClosing:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetAllowsBackgroundTabClosing_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetAllowsBackgroundTabClosing_Handle, value);
            }
        }
    }

    // bool allowsScrubbing
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool AllowsScrubbing
    {
        // Virtual like the other accessors. An override that still wants the native value calls
        // base, which reaches the native getter through the Super branch when the instance is a
        // subclass.
        [Export("allowsScrubbing")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selAllowsScrubbingHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selAllowsScrubbingHandle);
            }
        }
        // A plain boolean flag with no managed-side validation. Setting it twice with the same
        // value sends two identical messages.
        [Export("setAllowsScrubbing:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetAllowsScrubbing_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetAllowsScrubbing_Handle, value);
            }
        }
    }

    // bool automaticallyAnimates
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool AutomaticallyAnimates
    {
        // Like the other bool getters, this returns the native BOOL reply converted to a C# bool,
        // with no default applied here.
        [Export("automaticallyAnimates")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selAutomaticallyAnimatesHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selAutomaticallyAnimatesHandle);
            }
        }
        [Export("setAutomaticallyAnimates:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetAutomaticallyAnimates_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetAutomaticallyAnimates_Handle, value);
            }
        }
    }

    // int buttonMaxWidth
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual int ButtonMaxWidth
    {
        // Widths travel as a 32-bit int in both directions, through the int message variants.
        [Export("buttonMaxWidth")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.int_objc_msgSend(this.Handle, selButtonMaxWidthHandle);
            }
            else
            {
                return API.Messaging.int_objc_msgSendSuper(this.SuperHandle, selButtonMaxWidthHandle);
            }
        }
        [Export("setButtonMaxWidth:")]
        set
        {
            // No range check is made here: negative or very large values reach the native setter
            // unchanged.
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_int(this.Handle, selSetButtonMaxWidth_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_int(this.SuperHandle, selSetButtonMaxWidth_Handle, value);
            }
        }
    }

    // int buttonMinWidth
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual int ButtonMinWidth
    {
        // Read independently of ButtonMaxWidth. Nothing in this class keeps the minimum at or
        // below the maximum.
        [Export("buttonMinWidth")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.int_objc_msgSend(this.Handle, selButtonMinWidthHandle);
            }
            else
            {
                return API.Messaging.int_objc_msgSendSuper(this.SuperHandle, selButtonMinWidthHandle);
            }
        }
        [Export("setButtonMinWidth:")]
        set
        {
            // For example, setting ButtonMinWidth to 100 and then ButtonMaxWidth to 80 sends 100
            // and 80 as two separate messages, and reconciling them is left to the native view.
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_int(this.Handle, selSetButtonMinWidth_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_int(this.SuperHandle, selSetButtonMinWidth_Handle, value);
            }
        }
    }

    // int buttonOptimumWidth
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual int ButtonOptimumWidth
    {
        // Third of the three width values, read through its own selector. A read does not involve
        // the min or max getters.
        [Export("buttonOptimumWidth")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.int_objc_msgSend(this.Handle, selButtonOptimumWidthHandle);
            }
            else
            {
                return API.Messaging.int_objc_msgSendSuper(this.SuperHandle, selButtonOptimumWidthHandle);
            }
        }
        [Export("setButtonOptimumWidth:")]
        set
        {
            // Sent as given. Whether an optimum outside the min and max is accepted or clamped is
            // decided natively, not here.
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_int(this.Handle, selSetButtonOptimumWidth_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_int(this.SuperHandle, selSetButtonOptimumWidth_Handle, value);
            }
        }
    }

    // bool canCloseOnlyTab
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool CanCloseOnlyTab
    {
        // Boolean getter like the others. It is read fresh from the native object each time, so
        // toggling it in one place is visible everywhere at once.
        [Export("canCloseOnlyTab")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selCanCloseOnlyTabHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selCanCloseOnlyTabHandle);
            }
        }
        [Export("setCanCloseOnlyTab:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetCanCloseOnlyTab_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetCanCloseOnlyTab_Handle, value);
            }
        }
    }

    // id delegate
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public MMTabBarViewDelegate Delegate
    {
        // Downcast with as: if the native delegate is some other NSObject, or there is none, this
        // yields null rather than throwing.
        get { return WeakDelegate as MMTabBarViewDelegate; }
        // Stores through WeakDelegate, so assigning null here throws ArgumentNullException from
        // that setter.
        set { WeakDelegate = value; }
    }

    // bool disableTabClose
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool DisableTabClose
    {
        // Flag read from the native view. How it interacts with CanCloseOnlyTab or
        // AllowsBackgroundTabClosing is decided natively, as each property is sent on its own.
        [Export("disableTabClose")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selDisableTabCloseHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selDisableTabCloseHandle);
            }
        }
        [Export("setDisableTabClose:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetDisableTabClose_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetDisableTabClose_Handle, value);
            }
        }
    }

    // bool hasBoldSelection
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool HasBoldSelection
    {
        // Boolean getter following the same two-path dispatch as the rest.
        [Export("hasBoldSelection")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selHasBoldSelectionHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selHasBoldSelectionHandle);
            }
        }
        [Export("setHasBoldSelection:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetHasBoldSelection_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetHasBoldSelection_Handle, value);
            }
        }
    }

    // bool hideForSingleTab
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool HideForSingleTab
    {
        // Boolean getter; the managed side does not compare it against NumberOfTabViewItems or act
        // on it.
        [Export("hideForSingleTab")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selHideForSingleTabHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selHideForSingleTabHandle);
            }
        }
        [Export("setHideForSingleTab:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetHideForSingleTab_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetHideForSingleTab_Handle, value);
            }
        }
    }

    // float leftMargin
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual float LeftMargin
    {
        // Read-only: there is no setLeftMargin: selector among the cached handles. The value comes
        // back through the float message variant, so the managed type is a 32-bit float.
        [Export("leftMargin")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.float_objc_msgSend(this.Handle, selLeftMarginHandle);
            }
            else
            {
                return API.Messaging.float_objc_msgSendSuper(this.SuperHandle, selLeftMarginHandle);
            }
        }
    }

    // bool needsUpdate
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool NeedsUpdate
    {
        // Readable and writable flag. Setting it only sends the value; the managed side triggers
        // no layout or redraw of its own.
        [Export("needsUpdate")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selNeedsUpdateHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selNeedsUpdateHandle);
            }
        }
        [Export("setNeedsUpdate:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetNeedsUpdate_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetNeedsUpdate_Handle, value);
            }
        }
    }

    // bool neverCropButtonsTitle
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool NeverCropButtonsTitle
    {
        // Boolean getter on the usual two paths.
        [Export("neverCropButtonsTitle")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selNeverCropButtonsTitleHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selNeverCropButtonsTitleHandle);
            }
        }
        [Export("setNeverCropButtonsTitle:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetNeverCropButtonsTitle_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetNeverCropButtonsTitle_Handle, value);
            }
        }
    }

    // uint numberOfTabViewItems
    [Export("numberOfTabViewItems")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual uint NumberOfTabViewItems()
    {
        // A method rather than a property. It returns the count as an unsigned 32-bit value, so an
        // empty bar reads 0 and the result cannot be negative.
        if (IsDirectBinding)
        {
            return API.Messaging.UInt32_objc_msgSend(this.Handle, selNumberOfTabViewItemsHandle);
        }
        else
        {
            // The Super branch counts through the native MMTabBarView implementation even if a
            // subclass exports its own numberOfTabViewItems.
            return API.Messaging.UInt32_objc_msgSendSuper(this.SuperHandle, selNumberOfTabViewItemsHandle);
        }
    }

    // bool onlyShowCloseOnHover
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool OnlyShowCloseOnHover
    {
        // Boolean getter read directly from the native object.
        [Export("onlyShowCloseOnHover")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selOnlyShowCloseOnHoverHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selOnlyShowCloseOnHoverHandle);
            }
        }
        [Export("setOnlyShowCloseOnHover:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetOnlyShowCloseOnHover_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetOnlyShowCloseOnHover_Handle, value);
            }
        }
    }

    // NSView * partnerView
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSView PartnerView
    {
        // Returns the partner view as the native object reports it, with no managed copy kept.
        [Export("partnerView")]
        get
        {
            NSView ret;
            if (IsDirectBinding)
            {
                // Runtime.GetNSObject returns the existing managed wrapper for that pointer when
                // there is one, otherwise it creates one. A nil native partner view comes back as
                // null.
                ret = Runtime.GetNSObject<NSView>(API.Messaging.IntPtr_objc_msgSend(this.Handle, selPartnerViewHandle));
            }
            else
            {
                ret = Runtime.GetNSObject<NSView>(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selPartnerViewHandle));
            }
            return ret;
        }
        [Export("setPartnerView:")]
        set
        {
            // Null is refused before anything is sent, so this property can be read as null but
            // cannot be set to null from managed code.
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            // With null already ruled out, GetNonNullHandle yields the native pointer that becomes
            // the setter's only argument.
            var arg0 = value.GetNonNullHandle(nameof(value));
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetPartnerView_Handle, arg0);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetPartnerView_Handle, arg0);
            }
        }
    }

    // bool resizeTabsToFitTotalWidth
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool ResizeTabsToFitTotalWidth
    {
        // Boolean getter; no width arithmetic happens on the managed side.
        [Export("resizeTabsToFitTotalWidth")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selResizeTabsToFitTotalWidthHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selResizeTabsToFitTotalWidthHandle);
            }
        }
        [Export("setResizeTabsToFitTotalWidth:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetResizeTabsToFitTotalWidth_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetResizeTabsToFitTotalWidth_Handle, value);
            }
        }
    }

    // bool showAddTabButton
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool ShowAddTabButton
    {
        // Boolean getter on the two usual dispatch paths.
        [Export("showAddTabButton")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selShowAddTabButtonHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selShowAddTabButtonHandle);
            }
        }
        [Export("setShowAddTabButton:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetShowAddTabButton_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetShowAddTabButton_Handle, value);
            }
        }
    }

    // bool sizeButtonsToFit
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool SizeButtonsToFit
    {
        // Boolean getter; it is read separately from the button width properties and does not
        // change them here.
        [Export("sizeButtonsToFit")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selSizeButtonsToFitHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selSizeButtonsToFitHandle);
            }
        }
        [Export("setSizeButtonsToFit:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetSizeButtonsToFit_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetSizeButtonsToFit_Handle, value);
            }
        }
    }

    // NSObject * style
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSObject Style
    {
        // Typed as plain NSObject, so callers have to cast the result themselves to whatever style
        // type they expect.
        [Export("style")]
        get
        {
            NSObject ret;
            if (IsDirectBinding)
            {
                // GetNSObject without a type argument wraps the reply in whichever managed type is
                // registered for its native class, or returns null for nil.
                ret = Runtime.GetNSObject(API.Messaging.IntPtr_objc_msgSend(this.Handle, selStyleHandle));
            }
            else
            {
                ret = Runtime.GetNSObject(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selStyleHandle));
            }
            return ret;
        }
        // Any non-null NSObject is accepted: no managed type check is made before the pointer is
        // sent through setStyle:.
        [Export("setStyle:")]
        set
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            var arg0 = value.GetNonNullHandle(nameof(value));
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetStyle_Handle, arg0);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetStyle_Handle, arg0);
            }
        }
    }

    // NSTabView * tabView
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSTabView TabView
    {
        // Returns the NSTabView the bar is attached to, wrapped as NSTabView, or null if the
        // native side holds none.
        [Export("tabView")]
        get
        {
            NSTabView ret;
            if (IsDirectBinding)
            {
                ret = Runtime.GetNSObject<NSTabView>(API.Messaging.IntPtr_objc_msgSend(this.Handle, selTabViewHandle));
            }
            else
            {
                ret = Runtime.GetNSObject<NSTabView>(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selTabViewHandle));
            }
            return ret;
        }
        // The same null rule as the other object setters: it throws before sending, so a tab view
        // cannot be detached by assigning null.
        [Export("setTabView:")]
        set
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            var arg0 = value.GetNonNullHandle(nameof(value));
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetTabView_Handle, arg0);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetTabView_Handle, arg0);
            }
        }
    }

    // MMTabBarTearOffStyle tearOffStyle
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual MMTabBarTearOffStyle TearOffStyle
    {
        // The enum travels as an int in both directions.
        [Export("tearOffStyle")]
        get
        {
            if (IsDirectBinding)
            {
                // The int is cast without validation, so a native value outside the enum's named
                // members still becomes an MMTabBarTearOffStyle holding that number.
                return (MMTabBarTearOffStyle)API.Messaging.int_objc_msgSend(this.Handle, selTearOffStyleHandle);
            }
            else
            {
                return (MMTabBarTearOffStyle)API.Messaging.int_objc_msgSendSuper(this.SuperHandle, selTearOffStyleHandle);
            }
        }
        [Export("setTearOffStyle:")]
        set
        {
            if (IsDirectBinding)
            {
                // (int)value sends the enum's underlying number. For example, a member with
                // numeric value 1 reaches the native setter as 1, and an unnamed value such as 7
                // is sent as 7 just the same.
                API.Messaging.void_objc_msgSend_int(this.Handle, selSetTearOffStyle_Handle, (int)value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_int(this.SuperHandle, selSetTearOffStyle_Handle, (int)value);
            }
        }
    }

    // bool useOverflowMenu
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual bool UseOverflowMenu
    {
        // Boolean getter read directly from the native object.
        [Export("useOverflowMenu")]
        get
        {
            if (IsDirectBinding)
            {
                return API.Messaging.bool_objc_msgSend(this.Handle, selUseOverflowMenuHandle);
            }
            else
            {
                return API.Messaging.bool_objc_msgSendSuper(this.SuperHandle, selUseOverflowMenuHandle);
            }
        }
        [Export("setUseOverflowMenu:")]
        set
        {
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_bool(this.Handle, selSetUseOverflowMenu_Handle, value);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_bool(this.SuperHandle, selSetUseOverflowMenu_Handle, value);
            }
        }
    }

    // id weakDelegate
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSObject WeakDelegate
    {
        // Shares the delegate selector with Delegate, so both properties read and write the same
        // native slot.
        [Export("delegate")]
        get
        {
            NSObject ret;
            if (IsDirectBinding)
            {
                // The untyped GetNSObject returns whatever object is set as the delegate, whatever
                // its class; Delegate filters it by type afterwards.
                ret = Runtime.GetNSObject(API.Messaging.IntPtr_objc_msgSend(this.Handle, selDelegateHandle));
            }
            else
            {
                ret = Runtime.GetNSObject(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selDelegateHandle));
            }
            return ret;
        }
        [Export("setDelegate:")]
        set
        {
            // Null is rejected, so neither WeakDelegate nor Delegate can clear the native delegate
            // through these setters.
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            // The pointer is sent as is. Whether the native side keeps a strong or weak reference
            // to it is not decided here.
            var arg0 = value.GetNonNullHandle(nameof(value));
            if (IsDirectBinding)
            {
                API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetDelegate_Handle, arg0);
            }
            else
            {
                API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetDelegate_Handle, arg0);
            }
        }
    }

    // NSButton * selectedAttachedButton
    [Export("selectedAttachedButton")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSButton SelectedAttachedButton()
    {
        // A method rather than a property. The returned pointer is wrapped as NSButton, or gives
        // null when the native call returns nil.
        if (IsDirectBinding)
        {
            return Runtime.GetNSObject<NSButton>(API.Messaging.IntPtr_objc_msgSend(this.Handle, selSelectedAttachedButtonHandle));
        }
        else
        {
            return Runtime.GetNSObject<NSButton>(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selSelectedAttachedButtonHandle));
        }
    }

    // NSTabViewItem * selectedTabViewItem
    [Export("selectedTabViewItem")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual NSTabViewItem SelectedTabViewItem()
    {
        // Returns the currently selected item wrapped as NSTabViewItem, or null when the native
        // side reports none.
        if (IsDirectBinding)
        {
            return Runtime.GetNSObject<NSTabViewItem>(API.Messaging.IntPtr_objc_msgSend(this.Handle, selSelectedTabViewItemHandle));
        }
        else
        {
            return Runtime.GetNSObject<NSTabViewItem>(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selSelectedTabViewItemHandle));
        }
    }

    /// <summary>
    /// Removes the given item through the native view, which does the actual work.
    /// </summary>
    [Export("removeTabViewItem:")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual void RemoveTabViewItem(NSTabViewItem anItem)
    {
        // There is no explicit null test here, unlike the object setters; the item's pointer is
        // taken through GetNonNullHandle before the message is built.
        var arg0 = anItem.GetNonNullHandle(nameof(anItem));
        if (IsDirectBinding)
        {
            API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selRemoveTabViewItem_Handle, arg0);
        }
        else
        {
            API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selRemoveTabViewItem_Handle, arg0);
        }
    }

    /// <summary>
    /// Asks the native view to select the given item.
    /// </summary>
    [Export("selectTabViewItem:")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual void SelectTabViewItem(NSTabViewItem anItem)
    {
        // Same pointer extraction as RemoveTabViewItem; no managed check is made that the item
        // belongs to this bar's tab view.
        var arg0 = anItem.GetNonNullHandle(nameof(anItem));
        if (IsDirectBinding)
        {
            API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSelectTabViewItem_Handle, arg0);
        }
        else
        {
            API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSelectTabViewItem_Handle, arg0);
        }
    }

    /// <summary>
    /// Chooses a style by name through setStyleNamed:, while the Style property setter passes a
    /// style object through setStyle:. These are separate native messages that share one managed
    /// name.
    /// </summary>
    [Export("setStyleNamed:")]
    [BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
    public virtual void SetStyle(NSString name)
    {
        // A null name throws before any message is sent, matching the rule in the reference-typed
        // setters.
        if (name is null)
            throw new ArgumentNullException(nameof(name));

        var arg0 = name.GetNonNullHandle(nameof(name));
        if (IsDirectBinding)
        {
            // The NSString's native pointer is sent directly, so a C# string has to be wrapped in
            // an NSString by the caller first.
            API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetStyleNamed_Handle, arg0);
        }
        else
        {
            API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetStyleNamed_Handle, arg0);
        }
    }
}
