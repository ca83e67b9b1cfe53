using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The first migration phase of the application entries that an add-on now opens (AnyDesk, MobaXterm,
    /// RustDesk, Splashtop, Winbox): their settings stay in the add-on block as the add-on wrote them; an entry
    /// is migrated when that block holds settings to carry.
    /// </summary>
    internal static class AddOnConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => addOn != null && addOn.HasData();
    }

    public static class AnyDeskConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => AddOnConfiguration.ToAddConnection(addOn);
    }

    public static class MobaXtermConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => AddOnConfiguration.ToAddConnection(addOn);
    }

    public static class RustDeskConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => AddOnConfiguration.ToAddConnection(addOn);
    }

    public static class SplashtopConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => AddOnConfiguration.ToAddConnection(addOn);
    }

    public static class WinboxConfiguration
    {
        public static bool ToAddConnection(AddOnConnection addOn) => AddOnConfiguration.ToAddConnection(addOn);
    }
}
