/*
 * Defines the cloud page of the preferences window as a registered view class and its controller.
 * The controller loads the nib named CloudPreferencesView, supplies a large cloud icon and a
 * localized title, and exposes its view typed as CloudPreferencesView.
 */
using System;
using Client;
using Client.Controls;
using ObjCRuntime;
using AppKit;
using Foundation;
using Client.Messages;
using Client.Controls;
using Client.ViewModels.ConnectionSettings;
using System.Drawing;
using CoreGraphics;
using Daldevel.Utils;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CloudPreferencesView")]
    public class CloudPreferencesView : BaseView
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime to wrap an already existing native view instance.
        /// </summary>
        public CloudPreferencesView(IntPtr handle) : base(handle){}

        /// <summary>
        /// Called when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public CloudPreferencesView(NSCoder coder) : base(coder){}

        #endregion Constructors
    }

    [Register("CloudPreferencesViewController")]
    public class CloudPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        public CloudPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The string names the nib that the base controller loads.
        /// </summary>
        public CloudPreferencesViewController() : base("CloudPreferencesView"){}

        #endregion Constructors

        #region Properties

        public override NSImage Icon
        {
            get { return Properties.Resources.SampleCloudBlueLarge; }
        }

        public CloudPreferencesView View
        {
            // A view of another type throws InvalidCastException here, while null passes through
            // unchanged.
            get { return (CloudPreferencesView)base.View; }
        }

        protected override void Initialize()
        {
            // The title comes from localized resources, so it follows the UI language.
            this.Title = Properties.UIResources.butCloud;

            base.Initialize();
        }

        #endregion Properties
    }
}
