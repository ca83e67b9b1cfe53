namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Base of the GTK menu managers (EditMenuManager, MainMenuManager, EmbeddedMenuManager, SessionMenuManager): each
    /// builds its ControlActionButton groups, whose buttons carry their own ActionState; the macOS edition
    /// (BaseMenuManager.cs) is an NSObject over tool-strip items.
    /// </summary>
    public abstract class BaseMenuManager : IBaseMenuManager
    {
        /// <summary>
        /// The views call it before showing a menu; the buttons read their ActionState themselves, so there is
        /// nothing to set here (as MainMenuManager.SetControlStates).
        /// </summary>
        public void SetControlStates()
        {
        }
    }
}
