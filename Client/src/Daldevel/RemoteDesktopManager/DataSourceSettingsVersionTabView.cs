/*
 * Native-backed root view of the version management tab, created from a nib or wrapped from an
 * existing native handle; it adds no behaviour to BaseView.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Decorators;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsVersionTabView")]
    public class DataSourceSettingsVersionTabView : BaseView
    {
        public DataSourceSettingsVersionTabView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public DataSourceSettingsVersionTabView(NSCoder coder) : base(coder)
        {

        }

        void DisposeBindings()
        {

        }
    }
}
