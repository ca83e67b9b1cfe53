/*
 * Defines an attribute that tags a view class with a connection type it handles. One class may
 * carry several of these, and subclasses do not inherit them.
 */
using System;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ViewForConnectionTypeAttribute : Attribute
    {
        public ConnectionType ConnectionType { get; private set; }

        public ViewForConnectionTypeAttribute(ConnectionType connectionType)
        {
            ConnectionType = connectionType;
        }
    }
}
