/*
 * Declares an AppKit view exposed to Objective-C under a fixed name; it adds no behavior, and both
 * constructors only forward to the base view.
 */
using System;
using AppKit;
using ControlsMac;
using Newtonsoft.Json;
using RdmObjects;
using RdmObjects.Password;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordGeneratorView")]
    public class PasswordGeneratorView : Client.BaseView
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime to wrap an existing native instance.
        /// </summary>
        public PasswordGeneratorView(nint handle) : base(handle)
        {
            
        }

        /// <summary>
        /// Used when the view is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public PasswordGeneratorView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
