/*
 * Native-backed root view of the system message tab, created from a nib or wrapped from an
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
    [Register("DataSourceSettingsMessageTabView")]
    public class DataSourceSettingsMessageTabView : BaseView
    {
        public DataSourceSettingsMessageTabView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public DataSourceSettingsMessageTabView(NSCoder coder) : base(coder)
        {

        }

        void DisposeBindings()
        {

        }
    }
}
