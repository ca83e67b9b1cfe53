/*
 * Receives open, close and refresh requests through IRemoteDesktopManagerProxy. Deriving from
 * MarshalByRefObject lets callers in another application domain reach this object by reference.
 * The open and close methods hand a request to a static custom event when it has subscribers. Only
 * when it has none do they forward the request to Program.WithParentObject. The refresh methods
 * always forward there. Every method first logs a debug message.
 */
using Rebex.IO.Compression;
using System;
using MCD = OpenMcdf;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class RemoteDesktopManagerListener : MarshalByRefObject, IRemoteDesktopManagerProxy
    {
        public RemoteDesktopManagerListener()
        {
		}
		
		public delegate void OpenDelegate();
		public delegate void OpenWithParametersDelegate(string[] parameters);
		public delegate void CloseEventDelegate(string[] parameters);

        /// <summary>
        /// These events are static, so one subscriber replaces the default handling for every
        /// listener instance.
        /// </summary>
        public static event OpenDelegate CustomOpenEvent;
        public static event OpenWithParametersDelegate CustomOpenEventWithParameters;
        public static event CloseEventDelegate CustomCloseEvent;

        /// <summary>
        /// This is virtual, so a subclass can replace the whole dispatch.
        /// </summary>
        public virtual void CloseConnections(string[] parameters)
        {
            LogHelper.LogMessage("RemoteDesktopManagerListener.CloseEvent", DebugLevel.Debug);

            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            var temp = CustomCloseEvent;
            if (temp != null)
            {
                temp(parameters);
            }
            else
            {
                Program.WithParentObject.CloseConnections(parameters);
            }
        }

        public virtual void Open()
        {
            LogHelper.LogMessage("RemoteDesktopManagerListener.OpenEvent", DebugLevel.Debug);

            var temp = CustomOpenEvent;
            if (temp != null)
            {
                temp();
            }
            else
            {
                Program.WithParentObject.Open();
            }
        }

        public virtual void Open(string[] parameters)
        {
            LogHelper.LogMessage("RemoteDesktopManagerListener.OpenEventWithParameters", DebugLevel.Debug);

            var temp = CustomOpenEventWithParameters;
            if (temp != null)
            {
                temp(parameters);
            }
            else
            {
                Program.WithParentObject.Open(parameters);
            }
        }

        /// <summary>
        /// There is no event hook here; the call always goes to the parent object.
        /// </summary>
        public void RefreshConnections()
        {
            LogHelper.LogMessage("RemoteDesktopManagerListener.RefreshConnections", DebugLevel.Debug);
            Program.WithParentObject.RefreshConnections();
        }

        public void RefreshDataSources()
        {
            LogHelper.LogMessage("RemoteDesktopManagerListener.RefreshConnections", DebugLevel.Debug);
            Program.WithParentObject.RefreshDataSources();
        }
    }
}
