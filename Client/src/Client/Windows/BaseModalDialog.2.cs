/*
 * Base for modal dialogs that connects each one to `UIManager`'s modal window tracking. The
 * constructors chain down to the handle constructor. It fills in a default icon and title, makes
 * the dialog transient for the current modal window and registers it. When built from a builder,
 * the fields are then autoconnected, the widgets translated and Enter presses routed to
 * `EnterPressed`. Hiding the dialog unregisters it once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;
using Window = Gtk.Window;

namespace Client.Windows;

public class BaseModalDialog : Dialog
{
    /// <summary>
    /// `[CallerFilePath]` fills in the call site's source path, which is the derived class's
    /// constructor, so each subclass builds from the path of its own file.
    /// </summary>
    protected BaseModalDialog([CallerFilePath] string path = null)
        : this(path.CreateBuilder(), path)
    {
    }
    
    protected BaseModalDialog(ConnectionEngine engine, [CallerFilePath] string path = null)
        : this(path.CreateBuilder(), path)
    {
        this.Engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
    }

    /// <summary>
    /// The initializer runs first; the engine-taking constructors then replace a null argument with
    /// the current UI engine.
    /// </summary>
    public ConnectionEngine Engine { get; set; } = EngineCurrencyManager.CurrentUIEngine;

    protected BaseModalDialog(ConnectionEngine engine, IntPtr handle) : this (handle)
    {
        this.Engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
    }
    
    protected BaseModalDialog(IntPtr handle) : base(handle)
    {
        if (string.IsNullOrEmpty(this.IconName))
            this.IconName = @"com.daldevel.remotedesktopmanager";
        
        if (string.IsNullOrEmpty(this.Title))
            this.Title = StaticResources.RemoteDesktopManager;
        
        // `Modal` is cleared while `TransientFor` is assigned and then restored, leaving the final
        // modal flag unchanged.
        var isModal = this.Modal;
        
        if (isModal)
            this.Modal = false;
        
        this.TransientFor = UIManager.GetCurrentModalWindow();
        
        if (isModal)
            this.Modal = true;

        UIManager.RegisterModalWindow(this);

        this.Hidden += this.OnHidden;
        SplashScreenManager.HideSplashScreen();
    }
    
    /// <summary>
    /// The root widget's handle goes through the handle constructor first, so registration and the
    /// defaults happen before `Autoconnect`, translation and the key hook.
    /// </summary>
    private BaseModalDialog(Builder builder, string path)
        : this(BuilderHelper.GetRootWidget(builder, path))
    {
        this.Builder = builder;
        builder.Autoconnect(this);
        WidgetUtils.Translate(this);
        this.KeyPressEvent += this.OnKeyPressed;
    }
    
    protected Builder Builder { get; init; }

    protected Predicate<BaseModalDialog> EnterPressed { get; set; }
    
    /// <summary>
    /// `[ConnectBefore]` runs this ahead of the default key handling, so a true `RetVal` stops the
    /// press from going further.
    /// </summary>
    [ConnectBefore]
    private void OnKeyPressed(object sender, KeyPressEventArgs args)
    {
        if (args.Event.Key == Gdk.Key.Return)
        {
            var focus = this.Focus;
            // Enter is only intercepted when the focus is an entry, a text view or the dialog
            // itself; a focused button, for example, keeps its normal activation.
            if (focus is not Entry and not TextView and not BaseModalDialog)
            {
                return;
            }
            
            // With no `EnterPressed` set, `RetVal` is false and the default handling proceeds.
            args.RetVal = this.EnterPressed?.Invoke(this) ?? false;
        }
    }
    
    private void OnHidden(object sender, EventArgs args)
    {
        UIManager.UnregisterModalWindow();
        // Detaching means a dialog that is shown and hidden again unregisters only once.
        this.Hidden -= this.OnHidden;
    }
}
