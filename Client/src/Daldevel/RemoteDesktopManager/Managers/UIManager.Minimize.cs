using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's current tree, start-minimized flag and minimize handling (static extension
    /// members of the core UIManager), moved from the copies-group GTK UIManager.cs and UIManager.2.cs.
    /// </summary>
    internal static class UIManagerMinimize
    {
        private static bool startMinimized;

        extension(UIManager)
        {
            /// <summary>
            /// Picks the tree for whichever vault manager is current, checking private, then global,
            /// then PAM, falling back to the combined tree. Returns null before the main form exists.
            /// </summary>
            public static ITreeConnectionSource CurrentTreeConnectionSource
            {
                get
                {
                    if (UIManager.FrmMain == null)
                    {
                        return null;
                    }

                    if (PrivateConnectionManager.IsCurrent)
                    {
                        return UIManager.FrmMain.PersonalConnectionSource;
                    }

                    if (GlobalConnectionManager.IsCurrent)
                    {
                        return UIManager.FrmMain.GlobalConnectionSource;
                    }

                    if (PamVaultManager.IsCurrent)
                    {
                        return UIManager.FrmMain.PamConnectionSource;
                    }

                    return UIManager.FrmMain.CurrentAllConnectionTree;
                }
            }

            public static bool StartMinimized { get => startMinimized; set => startMinimized = value; }

            public static void MinimizeApplication()
            {
                // Minimizing only locks the application, and only when that option is on and it is not
                // already locked. The window is minimizing already, and the lock is the automatic one.
                if (OptionManager.Options.AutoLockOnMinimize && !Kernel.LockService.IsLocked)
                {
                    Kernel.LockService.Lock(false, true);
                }
            }
        }
    }
}
