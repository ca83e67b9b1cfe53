using System;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps the application to one running instance per user when OneInstance is set: the first
    /// instance holds a named mutex for its lifetime, and CheckInstance answers false in any later
    /// one.
    /// </summary>
    public static class InstanceManager
    {
        private static Mutex instanceMutex;

        public static bool OneInstance { get; set; }

        public static bool CheckInstance()
        {
            if (!OneInstance || instanceMutex != null)
            {
                return true;
            }

            var mutex = new Mutex(true, "RDM.Instance." + Environment.UserName, out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return false;
            }

            instanceMutex = mutex;
            return true;
        }
    }
}
