/*
 * Builds the "General" preferences page from a registered view class and a controller tied to a
 * view named "GeneralGeneralPreferencesView", using the system general-preferences icon.
 * Initialize sets the page title and then runs base initialization. When the page closes and the
 * user has turned usage-data sharing off, the stored analytics connection events are cleared and
 * the option extension is saved.
 */
using System;
using Foundation;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so an interface file
    /// can create it by that name.
    /// </summary>
    [Register("GeneralGeneralPreferencesView")]
    public class GeneralGeneralPreferencesView : BaseView
    {
        public GeneralGeneralPreferencesView(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the view is unarchived from an interface file.
        /// </summary>
        [Export("initWithCoder:")]
        public GeneralGeneralPreferencesView(NSCoder coder) : base(coder)
        {

        }
    }

    [Register("GeneralGeneralPreferencesViewController")]
    public class GeneralGeneralPreferencesViewController : BasePreferencesViewController
    {
        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        /// <summary>
        /// Hides the base View with a typed accessor; the cast throws InvalidCastException if the
        /// loaded view is of another class.
        /// </summary>
        public new GeneralGeneralPreferencesView View
        {
            get
            {
                return (GeneralGeneralPreferencesView)base.View;
            }
        }

        [Export("initWithCoder:")]
        public GeneralGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// The string passed to the base constructor is the registered name of this page's view.
        /// </summary>
        public GeneralGeneralPreferencesViewController() : base("GeneralGeneralPreferencesView") {}

        public override void OnClose()
        {
            base.OnClose();

            // With sharing off, the recorded connection events are discarded and the emptied
            // extension is written back, so the stored copy is cleared too.
            if (!Model.Option.ShareUsageData)
            {
                OptionManager.OptionExtension.AnalyticsOpenedConnectionEvents.Clear();
                OptionManager.SaveOptionExtension();
            }
        }

        protected override void Initialize()
        {
            Title = UIResources.butGeneral;

            base.Initialize();
        }
    }
}
