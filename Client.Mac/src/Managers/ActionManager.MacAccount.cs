namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The macOS form of AddApplicationPassword: the online account's user name and application password asked in
    /// the AppKit login sheet (Kernel.UIService.ShowLoginUsernamePassword), where the GTK form (021's
    /// ActionManager.Moved.GtkForms.cs) runs the GTK DaldevelAccountApplicationPasswordPrompt. As there, a saved user
    /// name is filled in, both are saved in the options only when both are given, and the control states are
    /// refreshed however the sheet closes.
    /// </summary>
    public static partial class ActionManager
    {
        public static void AddApplicationPassword()
        {
            var username = OptionManager.Options.DaldevelAccountUsername;
            var login = Kernel.UIService.ShowLoginUsernamePassword(string.IsNullOrWhiteSpace(username) ? null : username);
            if (login != null && !login.Cancel && !string.IsNullOrWhiteSpace(login.UserName) && !string.IsNullOrWhiteSpace(login.Password))
            {
                OptionManager.Options.DaldevelAccountUsername = login.UserName;
                OptionManager.Options.DaldevelAccountApplicationPassword = login.Password;
            }

            UIManager.FrmMain.SetControlStates();
        }
    }
}
